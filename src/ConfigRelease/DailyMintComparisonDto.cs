namespace Lordemex.SharedLogic.ConfigRelease;

/// <summary>
/// 单条每日铸造金额 vs 当日铸造池的占比对比。
/// </summary>
public sealed record DailyMintComparisonDto(
    string ProfileNameZh,
    int HoursPerDay,
    long BeforeSilver,
    long AfterSilver,
    long BeforeMerit,
    long AfterMerit,
    double DailyMintPoolShareDeltaPct);
