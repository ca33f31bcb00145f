namespace Lordemex.SharedLogic.Tests.A;

internal static class Repo
{
    /// <summary>The repository root: the first ancestor of the test binaries holding the project file.</summary>
    public static string Root { get; } = Find();

    private static string Find()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Lordemex.SharedLogic.csproj"))) dir = dir.Parent;
        return dir?.FullName ?? throw new DirectoryNotFoundException("repo root");
    }

    public static string TempDir()
    {
        var d = Path.Combine(Path.GetTempPath(), "lsl-a-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }
}
