/*
 * Holds one archetype's secondary stats at one level as an immutable record whose init-only
 * properties map to snake_case JSON keys through JsonPropertyName. Integer stats default to zero
 * and strings to empty, while the two damage-taken multipliers default to 1.0, which means no
 * reduction. The physical and magic percent reductions are computed from those multipliers on
 * every read and rounded to one decimal: a physical multiplier of 0.75 gives (1 - 0.75) * 100 =
 * 25.0. Because these two have only getters, System.Text.Json writes them when serializing but
 * ignores them when reading, so a resistance can only be changed through its multiplier.
 */
namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>
/// 独孤分队单个职业原型在指定等级下可追踪的二级属性落点。
/// </summary>
public sealed record DuguArchetypeStatPoint
{
    /// <summary>
    /// Defaults to an empty string rather than null, so a record created without setting this key
    /// still has a non-null identifier.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("archetype_id")]
    public string ArchetypeId { get; init; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("display_name")]
    public string DisplayName { get; init; } = string.Empty;

    /// <summary>
    /// Plain integer with no range check; it stays 0 when the JSON omits the key.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("level")]
    public int Level { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("max_hp")]
    public int MaxHp { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("max_mp")]
    public int MaxMp { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("damage")]
    public int Damage { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("defense")]
    public int Defense { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("magic_damage")]
    public int MagicDamage { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("magic_defense")]
    public int MagicDefense { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("speed")]
    public int Speed { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("hit")]
    public int Hit { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("dodge")]
    public int Dodge { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("fixed_damage")]
    public int FixedDamage { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("healing_power")]
    public int HealingPower { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("seal_hit_level")]
    public int SealHitLevel { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("seal_resist_level")]
    public int SealResistLevel { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("physical_crit_level")]
    public int PhysicalCritLevel { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("spell_crit_level")]
    public int SpellCritLevel { get; init; }

    /// <summary>
    /// The four cultivation values are independent integers, and nothing in this record ties them
    /// to the damage or defense fields above.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("attack_cultivation")]
    public int AttackCultivation { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("defense_cultivation")]
    public int DefenseCultivation { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("magic_cultivation")]
    public int MagicCultivation { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("magic_defense_cultivation")]
    public int MagicDefenseCultivation { get; init; }

    /// <summary>
    /// 物理承伤倍率。
    /// 语义：<c>effectiveDamage = rawDamage * PhysDamageTakenMultiplier</c>（乘子，1.0=不减伤）。
    /// 反推自 PhysRes = 1 - PhysDamageTakenMultiplier。
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("phys_damage_taken_mult")]
    public double PhysDamageTakenMultiplier { get; init; } = 1.0;

    /// <summary>
    /// 法术承伤倍率。
    /// 语义：<c>effectiveDamage = rawDamage * MagDamageTakenMultiplier</c>（乘子，1.0=不减伤）。
    /// 反推自 MagRes = 1 - MagDamageTakenMultiplier。
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("mag_damage_taken_mult")]
    public double MagDamageTakenMultiplier { get; init; } = 1.0;

    /// <summary>物理减免百分比（数值展示用）。= (1 - PhysDamageTakenMultiplier) * 100。</summary>
    [System.Text.Json.Serialization.JsonPropertyName("phys_res_pct")]
    public double PhysResPct { get => System.Math.Round((1.0 - PhysDamageTakenMultiplier) * 100.0, 1); }

    /// <summary>法术减免百分比（数值展示用）。= (1 - MagDamageTakenMultiplier) * 100。</summary>
    [System.Text.Json.Serialization.JsonPropertyName("mag_res_pct")]
    public double MagResPct { get => System.Math.Round((1.0 - MagDamageTakenMultiplier) * 100.0, 1); }

    /// <summary>
    /// Unlike the physical and magic percentages, this value is stored rather than derived from a
    /// multiplier, so it round-trips through JSON and defaults to 0.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("seal_res_pct")]
    public double SealResPct { get; init; }
}
