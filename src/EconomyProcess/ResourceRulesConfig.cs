/*
 * Holds tunable merit and silver-vault thresholds and their defaults as settable properties with
 * no logic.
 */
namespace Lordemex.SharedLogic.EconomyProcess;

/// <summary>
/// 资源配置：功德、银库相关阈值
/// </summary>
public sealed class ResourceRulesConfig
{
    public double DailyMeritCapCoeff { get; set; } = 15;
    public int MaxMeritRolloverDays { get; set; } = 3;
    public double IdleDecay3DaysMultiplier { get; set; } = 0.7;
    public double IdleDecay7DaysMultiplier { get; set; } = 0.3;
    public int DefaultSampleDryRunCount { get; set; } = 100;
}
