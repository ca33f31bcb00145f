/*
 * Pushes one input into a flow run, such as a start, a delivered input, a recovery, an event page,
 * a presentation ack or a wait event, and turns the host's answer into a DispatchOutcome through
 * Consume. Consume runs every domain intent through the handler registered for its capability and
 * delivers each JSON result back into the run. It gathers the presentation intents raised along
 * the way into one pending batch. The handler table is static state shared by every caller. Run
 * state is always reread from the IRunStore, so each step sees what the previous delivery saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

public static class FlowDispatcher
{
    /// <summary>
    /// Capability name to handler; IsDomainIntent consults this table, so registering a capability
    /// makes its intents execute inside Consume instead of being queued for presentation.
    /// </summary>
    private static readonly Dictionary<string, IDomainIntentHandler> DomainHandlers = new()
    {
        ["reward"] = new RewardDomainHandler()
    };

    /// <summary>
    /// Returns the handler that was replaced, or null if there was none, so a caller can undo a
    /// registration by registering the returned value; passing a null handler removes the entry
    /// instead of storing null.
    /// </summary>
    public static IDomainIntentHandler RegisterDomain(string capability, IDomainIntentHandler handler)
    {
        DomainHandlers.TryGetValue(capability, out var previous);
        if (handler == null) DomainHandlers.Remove(capability); else DomainHandlers[capability] = handler;
        return previous;
    }

    public static bool RestoreCommittedResult(string capability, string resultJson, DispatchContext context)
    {
        // Only handlers that also implement ICommittedDomainHandler can replay a stored result; an
        // unknown capability or a plain handler yields false and nothing runs.
        if (!DomainHandlers.TryGetValue(capability, out var handler) || handler is not ICommittedDomainHandler committed)
            return false;
        committed.RestoreCommittedResult(resultJson, context);
        return true;
    }

    public static DispatchOutcome Drive(IRunStore runs, IContentStore content, PresentationSessionStore sessions,
        IRewardSink rewardSink, FlowDefinition flow, string runId, string inputId = null, string inputPort = null,
        IFactProvider facts = null, DateTimeOffset? now = null, long accountId = 0, Action<string, object> push = null,
        ContentInvocation invocation = null)
    {
        // The fallback provider fails every predicate with a fixed reason and a false value.
        facts ??= new NullFacts();
        var t = now ?? DateTimeOffset.Now;
        // With an inputId the input is delivered into the existing run; without one the run is
        // started. An explicit invocation wins; otherwise accountId 42 yields an owner invocation,
        // while 0 or a negative id passes null.
        var r = inputId != null
            ? FlowHost.Deliver(runs, flow, runId, inputId, inputPort, facts)
            : FlowHost.Start(runs, flow, runId, facts, content,
                invocation: invocation ?? (accountId <= 0 ? null : new ContentInvocation { OwnerAccountId = accountId }));
        return Consume(r, runs, content, sessions, rewardSink, flow, runId, facts, t, accountId, push);
    }

    public static DispatchOutcome ResumePending(IRunStore runs, IContentStore content, PresentationSessionStore sessions,
        IRewardSink rewardSink, FlowDefinition flow, string runId, IFactProvider facts, long accountId = 0, Action<string, object> push = null)
    {
        // A recovery that is accepted, is not a duplicate and rebuilds a batch from the reloaded
        // snapshot is returned as it is, without running domain intents; every other case,
        // rejected ones included, goes through Consume.
        var recovered = FlowHost.Recover(runs, runId);
        if (recovered.Accepted)
        {
            runs.TryLoad(runId, out var recoverSnapshot);
            var recoveredBatch = PresentationGateway.RecoverBatch(recoverSnapshot, recovered.NewIntents, sessions);
            if (recoveredBatch != null && !recovered.Duplicate)
                return new DispatchOutcome
                {
                    Status = recovered.Status, Result = recovered.Result,
                    BlockReason = recovered.BlockReason, PendingBatch = recoveredBatch
                };
        }
        return Consume(recovered, runs, content, sessions, rewardSink, flow, runId, facts, DateTimeOffset.Now, accountId, push);
    }

    public static DispatchOutcome DriveEvent(IRunStore runs, IContentStore content, PresentationSessionStore sessions,
        IRewardSink rewardSink, string bindingId, string runId, string trigger, IFactProvider facts, DateTimeOffset? now = null,
        long accountId = 0, Action<string, object> push = null)
    {
        // When the page host rejects the trigger or selects no flow, the outcome is built from the
        // host result alone and Consume is skipped; PageSelection is attached on both paths.
        var started = EventPageHost.Start(runs, content, bindingId, runId, trigger, facts,
            invocation: accountId <= 0 ? null : new ContentInvocation { OwnerAccountId = accountId });
        if (!started.Outcome.Accepted || started.Flow == null)
            return new DispatchOutcome
            {
                Status = started.Outcome.Status, Result = started.Outcome.Result,
                BlockReason = started.Outcome.BlockReason, Diagnostics = started.Outcome.Diagnostics,
                PageSelection = started.Selection
            };
        var outcome = Consume(started.Outcome, runs, content, sessions, rewardSink, started.Flow, runId, facts,
            now ?? DateTimeOffset.Now, accountId, push);
        outcome.PageSelection = started.Selection;
        return outcome;
    }

    public static DispatchOutcome CompleteEventView(IRunStore runs, IContentStore content, PresentationSessionStore sessions,
        IRewardSink rewardSink, string runId, string token, bool applied, string failure, IFactProvider facts,
        long accountId = 0, Action<string, object> push = null)
    {
        // Same shape as DriveEvent, but the early return also carries Deferred, which Consume
        // would otherwise copy from the host result.
        var started = EventPageHost.CompleteView(runs, runId, token, applied, failure, facts);
        if (!started.Outcome.Accepted || started.Flow == null)
            return new DispatchOutcome
            {
                Status = started.Outcome.Status, Result = started.Outcome.Result,
                BlockReason = started.Outcome.BlockReason, Diagnostics = started.Outcome.Diagnostics,
                PageSelection = started.Selection, Deferred = started.Outcome.Deferred
            };
        var outcome = Consume(started.Outcome, runs, content, sessions, rewardSink, started.Flow, runId, facts,
            DateTimeOffset.Now, accountId, push);
        outcome.PageSelection = started.Selection;
        return outcome;
    }

    /// <summary>
    /// Subflow calls and registered capabilities count as domain work unless the gateway puts them
    /// on the presentation clock, in which case they stay in the presentation path.
    /// </summary>
    private static bool IsDomainIntent(FlowIntent intent) =>
        (intent.Capability == "subflow" || DomainHandlers.ContainsKey(intent.Capability)) &&
        !PresentationGateway.UsesPresentationClock(intent);

    // 消化一次宿主结果：反复执行域意图（奖励等），把新生成的表现意图暂住
    internal static DispatchOutcome Consume(HostResult r, IRunStore runs, IContentStore content, PresentationSessionStore sessions,
        IRewardSink rewardSink, FlowDefinition flow, string runId, IFactProvider facts, DateTimeOffset t, long accountId, Action<string, object> push)
    {
        var outcome = new DispatchOutcome { Deferred = r.Deferred, AdmissionPort = r.AdmissionPort };
        outcome.Diagnostics.AddRange(r.Diagnostics);
        // The default Status of a HostResult is empty, so HostResult.Reject ends up reported as
        // "blocked"; a host-supplied status is kept.
        if (!r.Accepted) { outcome.Status = r.Status.Length == 0 ? "blocked" : r.Status; outcome.BlockReason = r.BlockReason; return outcome; }
        var intents = r.NewIntents.ToList();
        // Collects the first intents plus every later delivery's intents; domain ones are filtered
        // out again before the batch is built.
        var shown = new List<FlowIntent>(intents);
        // The test runs before the increment, so at most 100 rounds run; each round executes the
        // domain intents produced by the previous round, and any still left after the last round
        // are not executed in this call.
        for (var round = 0; round++ < 100;)
        {
            var handlerIntents = intents.Where(IsDomainIntent).ToList();
            if (handlerIntents.Count == 0) break;
            intents = new List<FlowIntent>();
            bool failed = false;
            foreach (var intent in handlerIntents)
            {
                // Reloaded per intent because the previous delivery in this loop saved a newer
                // snapshot.
                runs.TryLoad(runId, out var snapshot0);
                if (intent.Capability == "subflow")
                {
                    // Returns at once; later intents of this round and the presentation intents
                    // gathered so far are not handled further here.
                    return FlowChildCalls.Drive(intent, snapshot0!, runs, content, sessions, rewardSink,
                        facts, t, accountId, push);
                }
                var ctx = new DispatchContext { ActivationId = intent.ActivationId, Snapshot = snapshot0!,
                    Content = FlowProgramContentStore.ForRun(snapshot0!.Program, content),
                    Facts = facts, RewardSink = rewardSink, Now = t, AccountId = accountId, Push = push };
                var resultJson = DomainHandlers[intent.Capability].Execute(intent, ctx);
                // A null result stops both loops without delivering, and the outcome still reports
                // the stored snapshot's status.
                if (resultJson == null) { failed = true; break; }
                // 先落域结果再交付，避免续跑一物化图包就看不到它
                runs.Save(snapshot0!);
                // The result JSON travels in the inputPort slot of Deliver, under the input id
                // "domain:" plus the activation id.
                r = FlowHost.Deliver(runs, flow, runId, "domain:" + intent.ActivationId, resultJson, facts);
                outcome.Diagnostics.AddRange(r.Diagnostics);
                if (!r.Accepted) break;
                intents.AddRange(r.NewIntents);
                shown.AddRange(r.NewIntents);
            }
            if (failed || !r.Accepted) break;
        }
        // Status, result and block reason come from the stored snapshot, not from the last host
        // result.
        runs.TryLoad(runId, out var snapshot);
        outcome.Status = snapshot!.Status;
        outcome.Result = snapshot.Result;
        outcome.BlockReason = snapshot.BlockReason;
        // Display intents from every accepted host result in the loop are collected and shown.
        var pending = shown.Where(intent => !IsDomainIntent(intent) && PresentationGateway.IsPresentation(intent)).ToList();
        if (pending.Count > 0) outcome.PendingBatch = PresentationGateway.BuildBatch(snapshot, pending, sessions);
        // A child run that has left the active states hands its outcome to its parent call instead
        // of returning it directly.
        if (snapshot.ParentCall != null && !RunSnapshot.IsActiveStatus(snapshot.Status))
            return FlowChildCalls.Complete(snapshot, outcome, runs, content, sessions, rewardSink, facts, t, accountId, push);
        return outcome;
    }

    public static DispatchOutcome ReceivePresentationAck(IRunStore runs, IContentStore content, PresentationSessionStore sessions,
        IRewardSink rewardSink, FlowDefinition flow, string runId, string batchId, string port, IFactProvider facts = null,
        DateTimeOffset? now = null, long accountId = 0, Action<string, object> push = null)
    {
        if (!runs.TryLoad(runId, out var snap)) return new DispatchOutcome { Status = "missing", Diagnostics = { "实例不存在: " + runId } };
        facts ??= new NullFacts();
        var t = now ?? DateTimeOffset.Now;
        var verdict = PresentationGateway.ValidateAck(snap, batchId, port, sessions, t);
        // A rejected ack reports the run's current status with the gateway's reason and delivers
        // nothing.
        if (!verdict.Accepted) return new DispatchOutcome { Status = snap.Status, Diagnostics = { verdict.Reason } };
        if (verdict.Duplicate) return new DispatchOutcome { Status = snap.Status, Result = snap.Result };
        // A finished run with an open message session commits the ack without delivering it into
        // the flow.
        if (!RunSnapshot.IsActiveStatus(snap.Status))
        {
            if (sessions.GetOrCreate(runId).OpenMessage)
            {
                PresentationGateway.CommitAck(snap, verdict.Receipt, sessions);
                return new DispatchOutcome { Status = snap.Status, Result = snap.Result };
            }
        }
        var r = FlowHost.Deliver(runs, flow, runId, verdict.Receipt.InputId, port, facts);
        // The ack is committed only after the flow accepts the delivery, so a rejected delivery
        // leaves it uncommitted.
        if (r.Accepted) PresentationGateway.CommitAck(snap, verdict.Receipt, sessions);
        return Consume(r, runs, content, sessions, rewardSink, flow, runId, facts, t, accountId, push);
    }

    public static DispatchOutcome ReceiveEvent(IRunStore runs, IContentStore content, PresentationSessionStore sessions,
        IRewardSink rewards, FlowDefinition flow, string runId, FlowEventEnvelope envelope, IFactProvider facts,
        DateTimeOffset? now = null, long accountId = 0, Action<string, object> push = null)
    {
        // Defaults to UtcNow, unlike the other entry points, and passes the time to the wait layer
        // as Unix milliseconds.
        var t = now ?? DateTimeOffset.UtcNow;
        var r = FlowWaits.ReceiveEvent(runs, runId, envelope, facts, t.ToUnixTimeMilliseconds());
        var outcome = Consume(r, runs, content, sessions, rewards, flow, runId, facts, t, accountId, push);
        // Consume does not copy the event receipt, so it is attached here from the wait result.
        outcome.EventReceipt = r.EventReceipt;
        return outcome;
    }

    private sealed class NullFacts : IFactProvider
    {
        public bool TryEval(string pred, IReadOnlyDictionary<string, JsonElement> args, out bool value, out string reason)
        { value = false; reason = "未提供事实"; return false; }
    }
}
