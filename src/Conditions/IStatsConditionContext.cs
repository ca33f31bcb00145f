/*
 * Looks up a stat by metric key and bucket, with the same shape as IPlayerStatsProvider.TryGetStat
 * but without the account id. It returns a bool and passes the value and a reason string out.
 */
namespace Lordemex.SharedLogic.Conditions;

public interface IStatsConditionContext
{
    bool TryGetStat(string metricKey, string bucket, out long value, out string reason);
}
