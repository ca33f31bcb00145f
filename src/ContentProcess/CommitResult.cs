/*
 * Outcome of a commit: a success flag, the new revision, error text, and diff and diagnostic line
 * lists. Fail builds a failed result with empty lists and revision zero.
 */
namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>审核提交结果。</summary>
public sealed class CommitResult
{
    public bool Ok { get; init; }
    public long NewRevision { get; init; }
    public string Error { get; init; } = "";
    public List<string> Diff { get; init; } = new();
    public List<string> Diagnostics { get; init; } = new();

    public static CommitResult Fail(string err) => new() { Ok = false, Error = err };
}
