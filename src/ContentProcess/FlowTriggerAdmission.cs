/*
 * Validate reports authoring issues for sourced flow entries, Resolve finds the single stored flow
 * entry matching a source and trigger_ref, and Start admits a run of the compiled root flow. Start
 * replays an existing run id, evaluates the entry filter, counts active admitted runs sharing
 * scope, concurrency key and content instance, then hands off to FlowHost.StartCompiled;
 * non-admitted outcomes are saved as snapshots.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess;

public static class FlowTriggerAdmission
{
    /// <summary>
    /// Admissible sources: each event page trigger prefixed with "scene.", plus three fixed
    /// sources.
    /// </summary>
    public static readonly IReadOnlySet<string> Sources = new HashSet<string>(EventPageValidation.Triggers.Select(trigger => "scene." + trigger), StringComparer.Ordinal) { "player_request", "schedule", "battle.page" };
    /// <summary>
    /// Checks continue after a failure, so one entry can yield several issues.
    /// </summary>
    public static void Validate(FlowDefinition flow, List<ValidationIssue> issues)
    {
        HashSet<string> references = new(StringComparer.Ordinal);
        foreach (FlowEntry entry in flow.Entries.Where(entry => entry.Source is not null))
        {
            string path = "/entries/" + entry.Id;
            if (entry.Source == "battle.page" && flow.Admission != "event_page") Add(path, "战斗页须声明event_page专属准入");
            // references spans the whole flow, so a trigger_ref reused by a second sourced entry
            // is reported on that second entry.
            if (!Sources.Contains(entry.Source!) || string.IsNullOrWhiteSpace(entry.TriggerRef) || !references.Add(entry.TriggerRef!)) Add(path, "触发源未登记或trigger_ref不唯一");
            // Battle pages need no filter; if a required part is missing, the checks below, which
            // dereference these parts, are skipped.
            if (entry.ScopeBinding is null || entry.AdmissionPolicy is null || (entry.Source != "battle.page" && entry.Filter is null)) { Add(path, "权威入口须显式filter、scope_binding、admission_policy"); continue; }
            // Each scope kind accepts exactly one selector, e.g. kind "team" only with
            // "party_roster"; an unknown kind is invalid.
            bool validKind = entry.ScopeBinding.Kind switch { "character" => entry.ScopeBinding.Selector == "leader_character", "team" => entry.ScopeBinding.Selector == "party_roster", "world" => entry.ScopeBinding.Selector == "server_world", _ => false };
            if (!validKind || entry.ScopeBinding.Kind != flow.Document.ScopeKind) Add(path + "/scope_binding", "作用域须绑定对应真实服务器主体");
            if (entry.AdmissionPolicy.RepeatPolicy is not ("repeat" or "once") || string.IsNullOrWhiteSpace(entry.AdmissionPolicy.ConcurrencyKey)) Add(path + "/admission_policy", "须声明重复策略和唯一并发键");
        }

        void Add(string path, string message) => issues.Add(new ValidationIssue { Path = path, Message = message });
    }

    /// <summary>
    /// Returns true only when exactly one entry across all "flow." content matches source and
    /// trigger_ref; ids failing TryGet are skipped.
    /// </summary>
    public static bool Resolve(IContentStore content, string source, string triggerRef, out FlowDefinition flow, out FlowEntry entry, out string error)
    {
        flow = null!;
        entry = null!;
        error = "";
        foreach (string id in content.ListIds().Where(id => id.StartsWith("flow.", StringComparison.Ordinal)))
        {
            if (!content.TryGet(id, out JsonObject node, out _)) continue;
            FlowDefinition candidate = JsonSerializer.Deserialize<FlowDefinition>(node.ToJsonString())!;
            foreach (FlowEntry item in candidate.Entries.Where(item => item.Source == source && item.TriggerRef == triggerRef))
            {
                // A second match, in the same flow or another, makes the entry ambiguous, so
                // resolution fails rather than picking one.
                if (entry is not null)
                {
                    error = "服务端trigger_ref重复，不能确定唯一入口";
                    return false;
                }
                entry = item;
                flow = candidate;
            }
        }
        if (entry is not null) return true;
        error = "未登记的" + source + "入口: " + triggerRef;
        return false;
    }

    internal static HostResult Start(IRunStore runs, FlowProgram program, string runId, IFactProvider facts, ContentInvocation invocation, FlowCallArguments arguments)
    {
        // Locking the store object serializes the duplicate check, concurrency scan and save for
        // callers sharing this instance.
        lock (runs)
        {
            FlowTriggerContext context = invocation.Trigger!;
            FlowDefinition plan = program.Flows[program.RootFlowId];
            // SingleOrDefault throws if the root flow holds more than one entry with this source
            // and trigger_ref.
            FlowEntry? entry = plan.Entries.SingleOrDefault(entry => entry.TriggerRef == context.TriggerRef && entry.Source == context.Source);
            if (entry is null || entry.ScopeBinding!.Kind != context.ScopeKind || string.IsNullOrWhiteSpace(context.ScopeId) || string.IsNullOrWhiteSpace(context.EventId)) return HostResult.Reject("触发源、入口或权威作用域不匹配");
            // Reusing a run id replays the stored outcome instead of starting again, provided the
            // invocation is equal.
            if (runs.TryLoad(runId, out RunSnapshot existing))
            {
                if (existing.Invocation != invocation) return HostResult.Reject("IDEMPOTENCY_CONFLICT: 触发身份不同");
                // A stored rejected admission with status blocked is the only case reported as not
                // accepted, matching what Terminal returns for a blocked filter.
                return new HostResult { Accepted = existing.Admission!.Outcome != "rejected" || existing.Status != "blocked", Duplicate = true, Status = existing.Status, Result = existing.Result, AdmissionPort = existing.Admission!.Outcome, BlockReason = existing.BlockReason };
            }
            if (context.Source == "battle.page" && (invocation.Battle is not { } binding || string.IsNullOrEmpty(binding.BattleId) || string.IsNullOrEmpty(binding.RootRunId) || string.IsNullOrEmpty(binding.RootActivationId) || binding.PageId != context.TriggerRef)) return HostResult.Reject("战斗入口缺少battle/run/activation关联");
            FlowAdmissionRecord admission = new()
            {
                TriggerRef = context.TriggerRef, Source = context.Source, EntryId = entry.Id, EventId = context.EventId, ScopeKind = context.ScopeKind, ScopeId = context.ScopeId,
                ConcurrencyKey = entry.AdmissionPolicy.ConcurrencyKey, RepeatPolicy = entry.AdmissionPolicy.RepeatPolicy
            };
            PredOutcome filterOutcome = entry.Source == "battle.page" ? PredOutcome.Ok(true) : FlowLocalFacts.Evaluate(entry.Filter!, facts, FlowSubflows.InitialLocals(plan), arguments.Inputs, runId);
            // An undecidable filter blocks the run with the evaluator's reason; a false filter is
            // an accepted, completed rejection.
            if (filterOutcome.Result is PredResult.Unknown or PredResult.NotFound) return Blocked(filterOutcome.Reason);
            if (filterOutcome.Result == PredResult.False) return Terminal("rejected");
            List<RunSnapshot> same = [];
            foreach (string otherRunId in runs.ListRuns())
            {
                runs.TryLoad(otherRunId, out RunSnapshot other);
                FlowAdmissionRecord? otherAdmission = other.Admission;
                // Only admitted runs with the same scope kind and id, concurrency key and content
                // instance compete with this one.
                if (otherAdmission is null || otherAdmission.Outcome != "admitted" || otherAdmission.ScopeKind != admission.ScopeKind || otherAdmission.ScopeId != admission.ScopeId || otherAdmission.ConcurrencyKey != admission.ConcurrencyKey || other.Invocation?.ContentInstanceId != invocation.ContentInstanceId) continue;
                if (RunSnapshot.IsActiveStatus(other.Status)) same.Add(other);
                else if (admission.RepeatPolicy == "once") return Terminal("rejected");
            }
            // Only schedule triggers allow more than one: with MaximumConcurrency 3, two active
            // matches admit, three yield already_running targeting the first listed run.
            int maximum = context.Source == "schedule" ? context.MaximumConcurrency : 1;
            if (same.Count >= maximum) { admission.TargetRunId = same[0].RunId; return Terminal("already_running"); }
            admission.Outcome = "admitted";
            HostResult result = FlowHost.StartCompiled(runs, program, runId, facts, entry.Id, invocation: invocation, arguments: arguments, admission: admission);
            result.AdmissionPort = "admitted";
            return result;

            HostResult Blocked(string reason) => Terminal("blocked", reason);
            // Saves a non-admitted snapshot for later replay: blocked yields result "rejected",
            // status blocked, Accepted false; rejected or already_running complete with Accepted
            // true.
            HostResult Terminal(string outcome, string? reason = null)
            {
                string result = outcome == "blocked" ? "rejected" : outcome;
                admission.Outcome = result;
                RunSnapshot rejected = new()
                {
                    RunId = runId,
                    FlowId = plan.Document.Id,
                    ActiveFlowId = plan.Document.Id,
                    Program = program,
                    ContentDigest = program.Digest,
                    Invocation = invocation,
                    Admission = admission,
                    ScopeKind = plan.Document.ScopeKind,
                    Status = outcome == "blocked" ? "blocked" : "completed",
                    Result = outcome,
                    BlockReason = reason
                };
                rejected.Trace.Add($"trigger {result} source={admission.Source} ref={admission.TriggerRef} scope={admission.ScopeKind}/{admission.ScopeId} reason={reason}");
                runs.Save(rejected);
                return new HostResult { Accepted = outcome != "blocked", Status = rejected.Status, Result = result, AdmissionPort = result, BlockReason = reason, Diagnostics = reason is null ? [] : [reason] };
            }
        }
    }
}
