/*
 * Holds the persisted state of one flow run: identity, program and flow, status and result, locals
 * and inputs, call stack and parent link, pending intents, and per-run records of waits,
 * operations, events, invocations and settlements. The subflow code reads CallDepth, ParentCall,
 * ProcessedInputs and VisitCount from it.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>一轮流程运行的持久快照。</summary>
public sealed class RunSnapshot
{
    /// <summary>created、running、waiting与closing为仍在进行的状态。</summary>
    public static bool IsActiveStatus(string status) => status is "created" or "running" or "waiting" or "closing";

    public string RunId { get; set; } = "";
    public string ContentDigest { get; set; } = "";
    public string ConfigVersion { get; set; } = "";
    public string ScopeKind { get; set; } = "character";
    public FlowProgram Program { get; set; } = null!;
    public string? ProgramRef { get; set; }
    public string FlowId { get; set; } = "";

    public List<DeferredFlowInput> DeferredInputs { get; set; } = [];

    public PresentationSession? Presentation { get; set; }
    public EventPageActivation? PageActivation { get; set; }
    public ContentInvocation? Invocation { get; set; }

    public string Status { get; set; } = "created";

    public Dictionary<string, JsonElement> Locals { get; set; } = [];

    public Dictionary<string, JsonElement> Inputs { get; set; } = [];
    public Dictionary<string, EventMotionTarget> ActorBindings { get; set; } = [];
    public string ActiveFlowId { get; set; } = "";
    public List<FlowCallFrame> CallStack { get; set; } = [];
    /// <summary>
    /// Effective depth is this value plus CallStack.Count; Drive passes that sum plus one when
    /// starting a child, e.g. 1 + 2 + 1 = 4.
    /// </summary>
    public int CallDepth { get; set; }
    public FlowAdmissionRecord? Admission { get; set; }
    /// <summary>
    /// Complete requires it on a finished child and follows its RunId back to the parent run.
    /// </summary>
    public FlowParentCall? ParentCall { get; set; }

    public string? CurrentNode { get; set; }
    public string? WaitingForPort { get; set; }
    public string? WaitingCapability { get; set; }

    /// <summary>
    /// Forms the "#" suffix of subflow ActivationIds and is passed to loop condition evaluation.
    /// </summary>
    public int VisitCount { get; set; }

    /// <summary>
    /// ResultPort maps this to a parent port; a blocked Status is handled before that mapping.
    /// </summary>
    public string? Result { get; set; }
    public string? BlockReason { get; set; }

    /// <summary>追加写入的轻量执行轨迹。</summary>
    public List<string> Trace { get; set; } = [];

    /// <summary>已处理的输入标识；重复到达的输入不能重复推进。</summary>
    public HashSet<string> ProcessedInputs { get; set; } = [];

    public List<FlowIntent> PendingIntents { get; set; } = [];

    public Dictionary<string, FlowWaitRecord> Waits { get; set; } = [];
    public Dictionary<string, FlowOperationRecord> Operations { get; set; } = [];
    public Dictionary<string, FlowEventEnvelope> ReceivedEvents { get; set; } = [];

    public Dictionary<string, EventMotionCallSnapshot> MotionInvocations { get; set; } = [];
    public Dictionary<string, ContentTravelCallSnapshot> TravelInvocations { get; set; } = [];

    public Dictionary<string, SettlementReceipt> Settlements { get; set; } = [];
}

public sealed record DeferredFlowInput(string InputId, string Port);
