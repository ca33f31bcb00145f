/*
 * Converts QuestStatus to and from the fixed lowercase strings stored in the database. Any
 * unrecognised value, including null when reading, becomes NotStarted.
 */
namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>QuestStatus 枚举到 DB 字符串的双向编解码(server / worker 共用)。
/// 字符串人工可读、跨语言安全。
/// 改文本必须同步改本类(DB 已有数据靠这套对应)。</summary>
public static class QuestStatusCodec
{
    public const string NotStartedStr = "not_started";
    public const string InProgressStr = "in_progress";
    public const string CompletedStr = "completed";
    public const string FailedStr = "failed";

    public static string ToDbString(QuestStatus s) => s switch
    {
        QuestStatus.InProgress => InProgressStr,
        QuestStatus.Completed => CompletedStr,
        QuestStatus.Failed => FailedStr,
        _ => NotStartedStr,
    };

    /// <summary>
    /// Matching is exact and case-sensitive, so "Completed" reads back as NotStarted.
    /// </summary>
    public static QuestStatus FromDbString(string? s) => s switch
    {
        InProgressStr => QuestStatus.InProgress,
        CompletedStr => QuestStatus.Completed,
        FailedStr => QuestStatus.Failed,
        _ => QuestStatus.NotStarted,
    };
}
