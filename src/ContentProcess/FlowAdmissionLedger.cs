    /*
     * Plain data for flow admission: the context that describes what triggered a flow, and a
     * record of one admission with its target run, entry, scope, policy and outcome.
     */
    namespace Lordemex.SharedLogic.ContentProcess;
    public sealed record FlowTriggerContext
    {
        public string TriggerRef { get; init; } = ""; public string Source { get; init; } = ""; public string EventId { get; init; } = "";
        /// <summary>
        /// MaximumConcurrency is 1 unless the trigger sets it, and the string fields start empty.
        /// </summary>
        public string ScopeKind { get; init; } = ""; public string ScopeId { get; init; } = ""; public int MaximumConcurrency { get; init; } = 1;
    }
    public sealed class FlowAdmissionRecord
    {
        public string TargetRunId { get; set; } = null!;
        public string TriggerRef { get; set; } = ""; public string Source { get; set; } = ""; public string EntryId { get; set; } = ""; public string EventId { get; set; } = "";
        public string ScopeKind { get; set; } = ""; public string ScopeId { get; set; } = ""; public string ConcurrencyKey { get; set; } = ""; public string RepeatPolicy { get; set; } = ""; public string Outcome { get; set; } = "";
    }
