/*
 * Mutable outcome of one dispatch: a status that starts empty, a result or block reason, an
 * optional event receipt, pending batch and page selection, a deferred flag and diagnostics.
 */
namespace Lordemex.SharedLogic.ContentProcess;

public sealed class DispatchOutcome
{
    public string? AdmissionPort { get; set; }
    public FlowEventEnvelope? EventReceipt { get; set; }
    public string? Result { get; set; }
    public string? BlockReason { get; set; }
    public PresentationBatch? PendingBatch { get; set; }
    public bool Deferred { get; set; }
    public EventPageSelection? PageSelection { get; set; }
    public string Status { get; set; } = "";
    public List<string> Diagnostics { get; init; } = new();
}
