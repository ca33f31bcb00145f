/*
 * Runs a per-run presentation handshake in which only one batch at a time waits for a client
 * acknowledgement. BuildBatch keeps only the client-facing intents, assigns them a
 * sequence-numbered batch id, and records that id as open in the session. ValidateAck only reads
 * state: it accepts re-sent acks through either processed inputs or stored receipts, and otherwise
 * requires the open id. CommitAck performs no checks of its own; it stores the receipt and closes
 * the batch. RecoverBatch re-sends the open batch, or closes it if its "ack:" input has already
 * been processed. Session state goes through a PresentationSessionStore, which is either kept
 * inside the run snapshot or held in memory.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>一次下发给客户端、等待回执的展示批次。</summary>
public sealed class PresentationBatch
{
    /// <summary>run 内单调递增的批次序号。</summary>
    public long Seq { get; set; }
    public string RunId { get; set; } = "";
    /// <summary>批次 id，format <c>&lt;run&gt;-b&lt;seq&gt;</c>。</summary>
    public string BatchId { get; set; } = "";
    public string PresentationVersion { get; set; } = "1";
    /// <summary>展示清单（仅表现类意图）。</summary>
    public List<FlowIntent> Items { get; set; } = new();
    /// <summary>展示最终落在的等待节点 key。</summary>
    public string AwaitNode { get; set; } = "";
}

/// <summary>ack 收据。</summary>
public sealed class AckReceipt
{
    public string BatchId { get; set; } = "";
    public string Port { get; set; } = "";
    /// <summary>对应的 input key（format <c>ack:&lt;batch_id&gt;</c>）。</summary>
    public string InputId { get; set; } = "";
    public string AckedAt { get; set; } = "";
}

/// <summary>ack 校验判定。</summary>
public sealed class AckVerdict
{
    public bool Accepted { get; init; }
    /// <summary>幂等重传（已 ack 记录命中）→ 回原成功等价体。</summary>
    public bool Duplicate { get; init; }
    public AckReceipt? Receipt { get; init; }
    public string Reason { get; init; } = "";
}

/// <summary>展示位 session 状态：当前等待回执的批次、是否含对白/选项、下一序号与已 ack 收据。</summary>
public sealed class PresentationSession
{
    public string? OpenBatchId { get; set; }
    /// <summary>当前 open 批次是否含 say/choice。</summary>
    public bool OpenMessage { get; set; }
    /// <summary>
    /// Starts at 1, so the first batch for run "r" gets the id "r-b1".
    /// </summary>
    public long NextSeq { get; set; } = 1;
    /// <summary>
    /// Keyed by batch id; entries are added by CommitAck and read by ValidateAck to answer re-sent
    /// acks.
    /// </summary>
    public Dictionary<string, AckReceipt> Acked { get; set; } = new();
}

/// <summary>表现批次出口：同一 run 同时只允许一个等待回执的批次；ack 幂等。</summary>
public static class PresentationGateway
{
    public static PresentationBatch? BuildBatch(RunSnapshot snap, IReadOnlyList<FlowIntent> intents, PresentationSessionStore sessions)
    {
        var session = sessions.GetOrCreate(snap.RunId);
        // While a batch is waiting for its ack, nothing new is built and the intents passed in are
        // not kept here.
        if (session.OpenBatchId is not null) return null;
        var items = PresentationItems(snap, intents);
        // Without presentation items no sequence number is used and the session is not saved.
        if (items.Count == 0) return null;
        var batch = new PresentationBatch
        {
            RunId = snap.RunId,
            BatchId = $"{snap.RunId}-b{session.NextSeq}",
            Seq = session.NextSeq,
            Items = items,
            AwaitNode = snap.CurrentNode ?? ""
        };
        // The sequence advances only once a batch exists. For example NextSeq 3 produces "r-b3"
        // with Seq 3 and leaves NextSeq at 4.
        session.NextSeq++;
        session.OpenBatchId = batch.BatchId;
        // Marks whether the open batch contains dialogue (say) or a choice.
        session.OpenMessage = items.Any(intent => intent.Capability is "say" or "choice");
        sessions.Save(snap.RunId, session);
        return batch;
    }

    /// <summary>重进时恢复仍在等待回执的批次；其 ack 已被消费则关闭该批次。</summary>
    public static PresentationBatch? RecoverBatch(RunSnapshot snap, IReadOnlyList<FlowIntent> intents, PresentationSessionStore sessions)
    {
        var session = sessions.GetOrCreate(snap.RunId);
        if (session.OpenBatchId is null) return null;
        // Uses the same "ack:<batch_id>" form as AckReceipt.InputId.
        if (snap.ProcessedInputs.Contains("ack:" + session.OpenBatchId))
        {
            session.OpenBatchId = null;
            session.OpenMessage = false;
            sessions.Save(snap.RunId, session);
            return null;
        }
        return new PresentationBatch
        {
            RunId = snap.RunId,
            BatchId = session.OpenBatchId,
            Seq = session.NextSeq - 1,
            Items = PresentationItems(snap, intents),
            AwaitNode = snap.CurrentNode ?? ""
        };
    }

    private static List<FlowIntent> PresentationItems(RunSnapshot snap, IReadOnlyList<FlowIntent> intents)
    {
        var items = intents.Where(IsPresentation).ToList();
        // For say items whose speaker_source is "event", the speaker is written into the intent's
        // own Params. It comes from the view document's payload name, or from the binding title
        // when that name is absent.
        foreach (var item in items.Where(i => i.Capability == "say" && i.Params.TryGetValue("speaker_source", out var source) && source == "event"))
            item.Params["speaker"] = snap.PageActivation.ViewDocument?["payload"]?["name"]?.GetValue<string>() ?? snap.PageActivation.Binding.Title;
        return items;
    }

    public static AckVerdict ValidateAck(RunSnapshot snap, string batchId, string port, PresentationSessionStore sessions, DateTimeOffset now)
    {
        // The first duplicate check uses processed inputs; this verdict carries no receipt.
        if (snap.ProcessedInputs.Contains("ack:" + batchId)) return new AckVerdict { Accepted = true, Duplicate = true };
        var session = sessions.GetOrCreate(snap.RunId);
        // The second duplicate check returns the stored receipt, so a re-sent ack gets back the
        // same result as the first one.
        if (session.Acked.TryGetValue(batchId, out var existing)) return new AckVerdict { Accepted = true, Duplicate = true, Receipt = existing };
        // Accepted defaults to false, so these verdicts reject the ack and only carry a reason.
        if (session.OpenBatchId is null) return new AckVerdict { Reason = "没有等待回执的批次（收到 " + batchId + "）" };
        if (session.OpenBatchId != batchId) return new AckVerdict { Reason = $"批次过期或不识：{batchId}（当前等待 {session.OpenBatchId}）" };
        // "O" is the round-trip ISO 8601 format and keeps the offset. Nothing is persisted until
        // CommitAck runs.
        var receipt = new AckReceipt { BatchId = batchId, Port = port, InputId = "ack:" + batchId, AckedAt = now.ToString("O") };
        return new AckVerdict { Accepted = true, Receipt = receipt };
    }

    public static void CommitAck(RunSnapshot snapshot, AckReceipt receipt, PresentationSessionStore sessions)
    {
        var session = sessions.GetOrCreate(snapshot.RunId);
        // Records the receipt and clears the open batch whatever the receipt's batch id is.
        session.Acked[receipt.BatchId] = receipt;
        session.OpenBatchId = null;
        session.OpenMessage = false;
        sessions.Save(snapshot.RunId, session);
    }

    /// <summary>
    /// A wait intent counts as presentation only when its clock parameter is exactly
    /// "presentation".
    /// </summary>
    public static bool UsesPresentationClock(FlowIntent intent)
        => intent.Capability == "wait" && intent.Params.TryGetValue("clock", out var clock) && clock == "presentation";

    public static bool IsPresentation(FlowIntent intent) => UsesPresentationClock(intent) || IsPresentation(intent.Capability);

    /// <summary>
    /// A fixed list of capability names; any other name, including wait, is treated as
    /// non-presentation here.
    /// </summary>
    public static bool IsPresentation(string capability)
    {
        switch (capability)
        {
            case "say":
            case "choice":
            case "actor":
            case "screen":
            case "audio":
            case "panel":
            case "shop":
            case "companion_banter":
            case "companion_interject":
            case "subtext_backspace":
            case "cold_open_freeze":
            case "parallel_crosscut":
            case "motion_comic_panel":
            case "rashomon_ghost_replay":
                return true;
            default:
                return false;
        }
    }
}

/// <summary>以 run 快照承载展示位 session 的 store。</summary>
public sealed class RunPresentationSessionStore : PresentationSessionStore
{
    private readonly IRunStore _runs;

    public RunPresentationSessionStore(IRunStore runs) => _runs = runs;

    public PresentationSession GetOrCreate(string runId)
    {
        // For an unknown run a fresh session is returned without being stored, and a later Save
        // for that run throws.
        if (!_runs.TryLoad(runId, out var snap)) return new PresentationSession();
        // A snapshot without presentation state gets a new session, which is persisted only by
        // Save.
        return snap.Presentation ?? new PresentationSession();
    }

    public void Save(string runId, PresentationSession session)
    {
        // Loads the snapshot again and writes it back whole, with the session attached.
        if (!_runs.TryLoad(runId, out var snap)) throw new InvalidOperationException("表现实例不存在: " + runId);
        snap.Presentation = session;
        _runs.Save(snap);
    }
}

/// <summary>测端注入的内存 session store。</summary>
public sealed class InMemorySessionStore : PresentationSessionStore
{
    public void Save(string runId, PresentationSession session) => _sessions[runId] = session;

    public PresentationSession GetOrCreate(string runId)
    {
        // Creates and stores a session on first access and returns that same instance, so changes
        // made through it are visible even before Save is called.
        if (!_sessions.TryGetValue(runId, out var session)) _sessions[runId] = session = new PresentationSession();
        return session;
    }

    private readonly System.Collections.Generic.Dictionary<string, PresentationSession> _sessions = new();
}

/// <summary>发布器产物 manifest。</summary>
public sealed class ReleaseManifest
{
    [System.Text.Json.Serialization.JsonPropertyName("id")]
    public string Id { get; set; } = "";
    [System.Text.Json.Serialization.JsonPropertyName("name")]
    public string Name { get; set; } = "";
    [System.Text.Json.Serialization.JsonPropertyName("created_at")]
    public string CreatedAt { get; set; } = "";
    [System.Text.Json.Serialization.JsonPropertyName("validator")]
    public string Validator { get; set; } = "gates1-6b+publishable";
    /// <summary>目录 → sha256（如 content/v1.0.1/pages/menu.json）。</summary>
    [System.Text.Json.Serialization.JsonPropertyName("items")]
    public Dictionary<string, string> Items { get; set; } = new();
    /// <summary>内容里的显示文字清单。</summary>
    [System.Text.Json.Serialization.JsonPropertyName("strings")]
    public Dictionary<string, string>? Strings { get; set; }
    /// <summary>能力名 → 替代文案。</summary>
    [System.Text.Json.Serialization.JsonPropertyName("capabilities")]
    public Dictionary<string, string>? Capabilities { get; set; }
}

/// <summary>发布构建结果；无问题即 Ok。</summary>
public sealed class ReleaseBuildResult
{
    /// <summary>
    /// Derived from Issues, so adding any issue turns the result into a failure.
    /// </summary>
    public bool Ok => Issues.Count == 0;
    public List<string> Issues { get; } = new();
    public string? PackageDir { get; set; }
    public ReleaseManifest Manifest { get; set; } = null!;
}
