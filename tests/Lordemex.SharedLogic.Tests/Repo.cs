namespace Lordemex.SharedLogic.Tests;

/// <summary>The repository the tests run from, and temporary folders for the tests that write.</summary>
internal static class Repo
{
    /// <summary>The repository root: the first ancestor of the test binaries holding the project file.</summary>
    public static string Root { get; } = Find();

    /// <summary>server/data/json of the repository, where the library's shipped data lies.</summary>
    public static string DataJson => Path.Combine(Root, "server", "data", "json");

    private static string Find()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Lordemex.SharedLogic.csproj"))) dir = dir.Parent;
        return dir?.FullName ?? throw new DirectoryNotFoundException("repo root");
    }

    public static string TempDir()
    {
        var d = Path.Combine(Path.GetTempPath(), "lsl-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }
}
