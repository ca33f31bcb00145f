namespace Lordemex.SharedLogic.Character.Data;

/// <summary>
/// 技能六类：门派 / 辅助 / 生活 / 经脉 / 战斗 / 特殊。
/// </summary>
public enum SkillCategory
{
    /// <summary>门派技能。</summary>
    Sect = 0,

    /// <summary>辅助技能。</summary>
    Auxiliary = 1,

    /// <summary>生活技能。</summary>
    Life = 2,

    /// <summary>经脉技能。</summary>
    Meridian = 3,

    /// <summary>战斗技能。</summary>
    Combat = 4,

    /// <summary>特殊技能。</summary>
    Special = 5,
}
