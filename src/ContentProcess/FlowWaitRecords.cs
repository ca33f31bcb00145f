/*
 * Plain records that the wait logic keeps in a run snapshot: an envelope for each received or
 * synthesized event, an operation record for each persistent operation, and a wait record for each
 * thread that waits on a duration, an event or an operation. They are linked by activation ids
 * through OperationId, TargetWaitActivationId and ResultEventId.
 */
namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>外部事件或operation结果的稳定信封。</summary>
public sealed class FlowEventEnvelope
{
    public string? OperationId { get; set; }
    public long OccurredAtUnixMilliseconds { get; set; }
    public string? PayloadJson { get; set; }
    public string EventId { get; set; } = "";
    public string Source { get; set; } = "";
    public string CorrelationKey { get; set; } = "";
    /// <summary>
    /// Operation results are delivered with this port when their own intent is still pending; a
    /// signal envelope has it set to received on arrival.
    /// </summary>
    public string Port { get; set; } = "completed";
    public string TargetWaitActivationId { get; set; } = "";
}

/// <summary>已登记的persistent operation。</summary>
public sealed class FlowOperationRecord
{
    /// <summary>
    /// Taken from the snapshot's visit count at registration, so a later visit of the same node
    /// gets a higher ordinal.
    /// </summary>
    public int Ordinal { get; set; }
    public string? ResultEventId { get; set; }
    public string ActivationId { get; set; } = "";
    public string FlowId { get; set; } = "";
    public string ContextId { get; set; } = "";
    public string NodeId { get; set; } = "";
    public string Capability { get; set; } = "";
}

/// <summary>已登记的等待线程。</summary>
public sealed class FlowWaitRecord
{
    public string? OperationId { get; set; }
    public long AccountId { get; set; }
    /// <summary>
    /// Absolute deadline in milliseconds, only compared against event time under the reject_late
    /// policy.
    /// </summary>
    public long? DeadlineUnixMilliseconds { get; set; }
    public bool Dispatched { get; set; }
    public string? ResultEventId { get; set; }
    public string ActivationId { get; set; } = "";
    public string NodeId { get; set; } = "";
    public string Kind { get; set; } = "";
    public string Source { get; set; } = "";
    public string CorrelationKey { get; set; } = "";
    public string Clock { get; set; } = "real";
    public string DeadlinePolicy { get; set; } = "none";
    /// <summary>
    /// Moves from pending to completed once a result is recorded for this activation.
    /// </summary>
    public string Status { get; set; } = "pending";
}
