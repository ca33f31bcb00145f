namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 扩展战斗属性数据传输对象 - 关键属性 + 武器伤害 + 修炼属性
/// </summary>
public sealed class ExtendedCombatStatsDto
{
    /// <summary>破血伤害等级</summary>
    public int PiercingLevel { get; set; }

    /// <summary>气血伤害等级</summary>
    public int FrenzyLevel { get; set; }

    /// <summary>物理暴击等级</summary>
    public int PhysicalCritLevel { get; set; }

    /// <summary>法术暴击等级</summary>
    public int SpellCritLevel { get; set; }

    /// <summary>抗物理暴击等级</summary>
    public int AntiPhysicalCritLevel { get; set; }

    /// <summary>抗法术暴击等级</summary>
    public int AntiMagicCritLevel { get; set; }

    /// <summary>格挡值</summary>
    public int BlockValue { get; set; }

    /// <summary>固定伤害</summary>
    public int FixedDamage { get; set; }

    /// <summary>法术伤害结果</summary>
    public int SpellDamageResult { get; set; }

    /// <summary>封印命中等级</summary>
    public int SealHitLevel { get; set; }

    /// <summary>封印抵抗等级</summary>
    public int SealResistLevel { get; set; }

    /// <summary>治疗能力</summary>
    public int HealingPower { get; set; }

    /// <summary>气血恢复效果</summary>
    public int HpRecoverEffect { get; set; }

    /// <summary>武器伤害</summary>
    public int WeaponDamage { get; set; }

    /// <summary>攻击修炼</summary>
    public int AttackCultivation { get; set; }

    /// <summary>法术修炼</summary>
    public int MagicCultivation { get; set; }

    /// <summary>物防修炼</summary>
    public int PhysicalDefenseCultivation { get; set; }

    /// <summary>法防修炼</summary>
    public int MagicDefenseCultivation { get; set; }
}
