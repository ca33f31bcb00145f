/*
 * Gives each test its own empty directory under the system temp path and deletes it, with all its
 * contents, when disposed.
 */
namespace Lordemex.SharedLogic.Tests.F;

/// <summary>A temporary data root, removed after the test.</summary>
internal sealed class TempRoot : IDisposable
{
    public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lsl-f-" + Guid.NewGuid().ToString("N"));

    public TempRoot() => Directory.CreateDirectory(Path);

    public void Dispose()
    {
        // An I/O failure during cleanup leaves the directory in place instead of failing the test.
        try { Directory.Delete(Path, true); } catch (IOException) { }
    }
}
