namespace Lordemex.SharedLogic.Tests.F;

/// <summary>A temporary data root, removed after the test.</summary>
internal sealed class TempRoot : IDisposable
{
    public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lsl-f-" + Guid.NewGuid().ToString("N"));

    public TempRoot() => Directory.CreateDirectory(Path);

    public void Dispose()
    {
        try { Directory.Delete(Path, true); } catch (IOException) { }
    }

    /// <summary>server/data/json of the repository, found by walking up from the test binaries.</summary>
    public static string RepoDataJson()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir is not null; dir = dir.Parent)
        {
            var candidate = System.IO.Path.Combine(dir.FullName, "server", "data", "json");
            if (Directory.Exists(candidate)) return candidate;
        }
        throw new DirectoryNotFoundException("server/data/json not found above " + AppContext.BaseDirectory);
    }
}
