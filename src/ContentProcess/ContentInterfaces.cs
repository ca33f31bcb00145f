/*
 * Contracts for the content process: fact, number, value, stat and formula providers, intent and
 * committed-result handlers, run storage and guarding, versioned content stores and presentation
 * sessions. The lookups share one shape: they return a bool and pass the result and a reason
 * string out as out parameters.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

public interface ICommittedDomainHandler
{
    void RestoreCommittedResult(string resultJson, DispatchContext context);
}

public interface IContentValueFactProvider
{
    bool TryGetValue(string key, out JsonElement value, out string reason);
}

public interface IDomainIntentHandler
{
    string Execute(FlowIntent intent, DispatchContext ctx);
}

public interface IFactProvider
{
    bool TryEval(string pred, IReadOnlyDictionary<string, JsonElement> args, out bool value, out string reason);
}

public interface INumericFactProvider
{
    bool TryGetNumber(string key, out long value, out string reason);
}

public interface IPlayerStatsProvider
{
    bool TryGetStat(long accountId, string metricKey, string bucket, out long value, out string reason);
}

/// <summary>
/// Adds only Refresh to IFactProvider, so an implementation can be used anywhere an IFactProvider
/// is expected.
/// </summary>
public interface IRefreshableFactProvider : IFactProvider
{
    void Refresh();
}

public interface IRegisteredContentFormulaProvider
{
    bool TryEvaluateFormula(string id, IReadOnlyDictionary<string, JsonElement> arguments, out JsonElement value, out string reason);
}

public interface IRunContextGuard
{
    RunContextIssue CheckContext(RunSnapshot snapshot, string inputId);
}

/// <summary>
/// TryLoad follows the Try pattern, with the snapshot as an out value. Save takes the snapshot
/// whole, and both list methods return read-only collections of run ids.
/// </summary>
public interface IRunStore
{
    bool TryLoad(string runId, out RunSnapshot snap);
    void Save(RunSnapshot snap);
    IReadOnlyCollection<string> ListRuns();
    IReadOnlyCollection<string> ListActiveRuns();
}

/// <summary>
/// Extends IContentStore with a catalog version string and a method that returns another
/// IContentStore captured from this one.
/// </summary>
public interface IVersionedContentStore : IContentStore
{
    string CatalogVersion { get; }
    IContentStore CaptureSnapshotStore();
}

public interface PresentationSessionStore
{
    PresentationSession GetOrCreate(string runId);
    void Save(string runId, PresentationSession session);
}
