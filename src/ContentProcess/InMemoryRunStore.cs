/*
 * Stores each run as a serialized JSON string keyed by run id, so every TryLoad returns a fresh
 * copy and caller edits reach the store only through Save. A separate set of ids mirrors which
 * runs are in an active status. Every member locks on the store instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// 进程内存实现：整份以 JSON 存取，避免调用方改动快照。
/// </summary>
public sealed class InMemoryRunStore : IRunStore
{
    private readonly Dictionary<string, string> _json = new();
    /// <summary>
    /// Kept in step on each Save: an id is added when the saved status is active and removed
    /// otherwise.
    /// </summary>
    private readonly HashSet<string> _active = new();

    public bool TryLoad(string runId, out RunSnapshot snap)
    {
        lock (this)
        {
            if (_json.TryGetValue(runId, out var j)) { snap = JsonSerializer.Deserialize<RunSnapshot>(j); return true; }
            snap = null; return false;
        }
    }

    public void Save(RunSnapshot snap)
    {
        lock (this)
        {
            _json[snap.RunId] = JsonSerializer.Serialize(snap);
            if (RunSnapshot.IsActiveStatus(snap.Status)) _active.Add(snap.RunId); else _active.Remove(snap.RunId);
        }
    }

    public IReadOnlyCollection<string> ListRuns()
    {
        // Copied to an array inside the lock, so callers can iterate after it is released.
        lock (this) return _json.Keys.ToArray();
    }

    public IReadOnlyCollection<string> ListActiveRuns()
    {
        lock (this) return _active.ToArray();
    }
}

/// <summary>一次宿主调用的结果：新生成的意图、状态转移诊断与是否被拒绝。</summary>
public sealed class HostResult
{
    public bool Accepted { get; init; }
    public bool Duplicate { get; init; }
    public bool Deferred { get; init; }
    public string AdmissionPort { get; set; }
    public FlowEventEnvelope EventReceipt { get; set; }
    public string Result { get; init; }
    public string BlockReason { get; init; }
    public List<FlowIntent> NewIntents { get; init; } = new();
    public List<string> Diagnostics { get; init; } = new();
    public string Status { get; init; } = "";
    /// <summary>
    /// Leaves Status empty, which Consume reports as "blocked".
    /// </summary>
    public static HostResult Reject(string d) => new() { Accepted = false, Diagnostics = { d } };
}
