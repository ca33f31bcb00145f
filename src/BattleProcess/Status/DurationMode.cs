namespace Lordemex.SharedLogic.BattleProcess.Status;

/// <summary>
/// 状态持续方式。
/// </summary>
public enum DurationMode
{
    /// <summary>
    /// Starts at 1, so a default-valued 0 matches no mode.
    /// </summary>
    DotHot = 1,      // 持续伤害 / 持续治疗
    BuffDebuff = 2,  // 增益 / 减益
    Sustain = 3,     // 维持
    Permanent = 4,   // 永久
    ActionCount = 5  // 按行动次数
}
