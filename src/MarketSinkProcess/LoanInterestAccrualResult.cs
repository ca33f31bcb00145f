/*
 * Immutable record with value equality that reports one accrual step: minute deltas, interest
 * added offline and online, running totals, and the daily and cumulative cap flags.
 */
namespace Lordemex.SharedLogic.MarketSinkProcess;

public sealed record LoanInterestAccrualResult(
    long PrincipalSilver,
    int OnlineMinutesDelta,
    int OfflineMinutesDelta,
    long OfflineInterestAdded,
    long RawOnlineInterestCalculated,
    long ActualOnlineInterestAdded,
    long TodayAccruedInterestAfter,
    long TotalAccruedInterestAfter,
    long DailyInterestCapSilver,
    bool HitDailyCap,
    bool HitCumulativeCap);
