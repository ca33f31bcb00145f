namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// Server-side quest funnel stage aggregation shared by runtime, balance guard, dashboard, and AI tools.
/// </summary>
public sealed record QuestFunnelStageStats(
    int StageId,
    int ReachedAccounts,
    double RetentionRate,
    double AvgDurationSec,
    double P90DurationSec,
    int AbandonCount,
    double P50DurationSec = 0);
