/*
 * Converts quest progress between an in-memory QuestProgressRecord and a JSON text blob. Writing
 * copies the record into a private Blob and serializes it. Reading goes through a single parser,
 * ReadProgress, which returns an empty default Blob for blank input, for a JSON null literal or
 * for malformed text, and logs only the malformed case. ToRecord joins the parsed blob with a
 * status string decoded by QuestStatusCodec. Revision is raised to at least 1 in both directions.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// `QuestProgressData` 编解码（持久化字段层）·
/// 剥离自 <c>QuestProgressState</c>（SRP · 持久化编解码是其独立职责）。
/// Server 与 Client 共用 · 与 <see cref="QuestStatusCodec"/> 互补（状态字段之上的层）。
/// </summary>
public static class QuestProgressCodec
{
    /// <summary>
    /// The property names here are the stored JSON keys, because default JsonSerializer options
    /// write property names unchanged, so renaming one changes the persisted format. revision
    /// starts at 1 so that blobs without that key read as revision 1.
    /// </summary>
    private sealed class Blob
    {
        public int stage { get; set; }
        public long accepted_at { get; set; }
        public int revision { get; set; } = 1;
        public Dictionary<string, int> objectives { get; set; } = new();
        /// <summary>
        /// SerializeProgress sets this to null when there are no targets, so such blobs carry no
        /// dynamic_targets key, and ToRecord turns a missing key back into an empty array.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public QuestDynamicTarget[]? dynamic_targets { get; set; }
    }

    /// <summary>序列化进度 Blob · 交 Server 写 DB。</summary>
    public static string SerializeProgress(QuestProgressRecord r)
    {
        var b = new Blob
        {
            stage = r.CurrentStageId,
            accepted_at = r.AcceptedAtUnix,
            revision = r.Revision > 0 ? r.Revision : 1,
            objectives = new Dictionary<string, int>(r.Objectives),
            dynamic_targets = r.DynamicTargets.Count == 0
                ? null
                : System.Linq.Enumerable.ToArray(r.DynamicTargets)
        };
        return JsonSerializer.Serialize(b);
    }

    /// <summary>反序列化进度 Blob。空串 / 损坏 → 默认空（损坏记 log.Warn）。</summary>
    public static (int stage, long acceptedAt, IReadOnlyDictionary<string, int> objectives) DeserializeProgress(string? json)
    {
        var blob = ReadProgress(json);
        return (blob.stage, blob.accepted_at, blob.objectives);
    }

    private static Blob ReadProgress(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return new Blob();
        try
        {
            var blob = JsonSerializer.Deserialize<Blob>(json);
            // The JSON text null deserializes to a null object rather than throwing, so it takes
            // the same default path as blank input.
            if (blob == null) return new Blob();
            // An explicit "objectives": null overwrites the property initializer, so the empty
            // dictionary is put back here and callers never see null.
            blob.objectives ??= new Dictionary<string, int>();
            return blob;
        }
        catch (Exception ex)
        {
            // The whole input text is written to the log along with the exception.
            BattleLog.Warn($"[QuestProgressCodec] ProgressData 解析失败 · 返默 · json={json}", ex);
            return new Blob();
        }
    }

    /// <summary>单行记录 → <see cref="QuestProgressRecord"/>（task_id=quest_id）。</summary>
    public static QuestProgressRecord ToRecord(int questId, string statusStr, string? progressJson)
    {
        var p = ReadProgress(progressJson);
        return new QuestProgressRecord
        {
            QuestId = questId,
            Status = QuestStatusCodec.FromDbString(statusStr),
            CurrentStageId = p.stage,
            AcceptedAtUnix = p.accepted_at,
            Revision = p.revision > 0 ? p.revision : 1,
            Objectives = p.objectives,
            DynamicTargets = p.dynamic_targets ?? Array.Empty<QuestDynamicTarget>()
        };
    }
}

/// <summary>
/// Id is the key under which QuestProgressState stores the target for a quest. ContentInstanceId
/// must match for RemoveDynamicTarget to succeed. ExpiresAtUnix defaults to 0.
/// </summary>
public sealed record QuestDynamicTarget(
    string Id,
    int StageId,
    string ContentInstanceId,
    int SceneId,
    int WorldX,
    int WorldY,
    string Name,
    string Text,
    long ExpiresAtUnix = 0);

/// <summary>
/// The shape in which progress moves between QuestProgressCodec and QuestProgressState. Revision
/// and both collections default to usable values, so a record built with only an id still restores.
/// </summary>
public sealed class QuestProgressRecord
{
    public int QuestId { get; init; }
    public QuestStatus Status { get; init; }
    public int CurrentStageId { get; init; }
    public long AcceptedAtUnix { get; init; }
    public int Revision { get; init; } = 1;
    public IReadOnlyDictionary<string, int> Objectives { get; init; } = new Dictionary<string, int>();
    public IReadOnlyCollection<QuestDynamicTarget> DynamicTargets { get; init; } = Array.Empty<QuestDynamicTarget>();
}
