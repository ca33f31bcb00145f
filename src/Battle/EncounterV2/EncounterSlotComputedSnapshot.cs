using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>
/// 遭遇槽位的预算快照（Encounter V2 显示快照）。
///
/// 该快照用于 `battle_encounter_v2` 的 computed 展示与冻结透传，不表示战斗运行时真相。
/// </summary>
public sealed record EncounterSlotComputedSnapshot
{
    /// <summary>槽位索引（0 开始）。</summary>
    [JsonPropertyName("slot_index")]
    public int SlotIndex { get; init; }

    /// <summary>战斗外语义角色（player/pet/enemy）。</summary>
    [JsonPropertyName("role")]
    public SlotRole Role { get; init; } = default;

    /// <summary>战斗外语义角色（中文说明，用于 UI 展示）。</summary>
    [JsonPropertyName("role_label_zh")]
    public string RoleLabelZh { get; init; } = string.Empty;

    /// <summary>敌方模板 ID。</summary>
    [JsonPropertyName("unit_template_id")]
    public string UnitTemplateId { get; init; } = string.Empty;

    /// <summary>展示名（用于 UI/日志）。</summary>
    [JsonPropertyName("display_name")]
    public string DisplayName { get; init; } = string.Empty;

    /// <summary>模型 ID（未知则为空字符串）。</summary>
    [JsonPropertyName("model_id")]
    public string ModelId { get; init; } = string.Empty;

    /// <summary>派生战斗 Archetype ID。</summary>
    [JsonPropertyName("archetype_id")]
    public string ArchetypeId { get; init; } = string.Empty;

    /// <summary>派生战斗 Archetype 名称（中文展示用）。</summary>
    [JsonPropertyName("archetype_name_zh")]
    public string ArchetypeNameZh { get; init; } = string.Empty;

    /// <summary>遭遇等级。</summary>
    [JsonPropertyName("level")]
    public int Level { get; init; } = 0;

    /// <summary>最大 HP。</summary>
    [JsonPropertyName("max_hp")]
    public int MaxHp { get; init; } = 0;

    /// <summary>HP 展示字段（等同 max_hp，不参与序列化）。</summary>
    [JsonIgnore]
    public int Hp => MaxHp;

    /// <summary>最大 MP。</summary>
    [JsonPropertyName("max_mp")]
    public int MaxMp { get; init; } = 0;

    /// <summary>Damage（物攻）。</summary>
    [JsonPropertyName("damage")]
    public int Damage { get; init; } = 0;

    /// <summary>Defense（物防）。</summary>
    [JsonPropertyName("defense")]
    public int Defense { get; init; } = 0;

    /// <summary>MagicDamage（法伤）。</summary>
    [JsonPropertyName("magic_damage")]
    public int MagicDamage { get; init; } = 0;

    /// <summary>MagicDefense（法防）。</summary>
    [JsonPropertyName("magic_defense")]
    public int MagicDefense { get; init; } = 0;

    /// <summary>Speed（速度）。</summary>
    [JsonPropertyName("speed")]
    public int Speed { get; init; } = 0;

    /// <summary>ATB 速度锚点。</summary>
    [JsonPropertyName("atb_speed_anchor")]
    public double AtbSpeedAnchor { get; init; } = 0;

    /// <summary>派生后的有效行动速度。</summary>
    [JsonPropertyName("atb_effective_rate")]
    public double AtbEffectiveRate { get; init; } = 0;

    /// <summary>相对基准的速度偏差（百分比）。</summary>
    [JsonPropertyName("atb_relative_pct")]
    public double AtbRelativePct { get; init; } = 0;

    /// <summary>Hit（命中属性）。</summary>
    [JsonPropertyName("hit")]
    public int Hit { get; init; } = 0;

    /// <summary>Dodge（回避属性）。</summary>
    [JsonPropertyName("dodge")]
    public int Dodge { get; init; } = 0;

    /// <summary>固定伤害属性。</summary>
    [JsonPropertyName("fixed_damage")]
    public int FixedDamage { get; init; } = 0;

    /// <summary>治疗效果属性。</summary>
    [JsonPropertyName("healing_power")]
    public int HealingPower { get; init; } = 0;

    /// <summary>封印命中等级。</summary>
    [JsonPropertyName("seal_hit_level")]
    public int SealHitLevel { get; init; } = 0;

    /// <summary>封印抗性等级。</summary>
    [JsonPropertyName("seal_resist_level")]
    public int SealResistLevel { get; init; } = 0;

    /// <summary>物理暴击等级。</summary>
    [JsonPropertyName("physical_crit_level")]
    public int PhysicalCritLevel { get; init; } = 0;

    /// <summary>法术暴击等级。</summary>
    [JsonPropertyName("spell_crit_level")]
    public int SpellCritLevel { get; init; } = 0;

    /// <summary>攻击修炼。</summary>
    [JsonPropertyName("attack_cultivation")]
    public int AttackCultivation { get; init; } = 0;

    /// <summary>防御修炼。</summary>
    [JsonPropertyName("defense_cultivation")]
    public int DefenseCultivation { get; init; } = 0;

    /// <summary>法术修炼。</summary>
    [JsonPropertyName("magic_cultivation")]
    public int MagicCultivation { get; init; } = 0;

    /// <summary>法防修炼。</summary>
    [JsonPropertyName("magic_defense_cultivation")]
    public int MagicDefenseCultivation { get; init; } = 0;

    /// <summary>物理承伤倍率（默认 1.0）。</summary>
    [JsonPropertyName("phys_damage_taken_mult")]
    public double PhysDamageTakenMultiplier { get; init; } = 1.0;

    /// <summary>法术承伤倍率（默认 1.0）。</summary>
    [JsonPropertyName("mag_damage_taken_mult")]
    public double MagDamageTakenMultiplier { get; init; } = 1.0;

    /// <summary>物理抗性百分比。</summary>
    [JsonPropertyName("phys_res_pct")]
    public double PhysResPct { get; init; } = 0;

    /// <summary>法术抗性百分比。</summary>
    [JsonPropertyName("mag_res_pct")]
    public double MagResPct { get; init; } = 0;

    /// <summary>封印抗性百分比。</summary>
    [JsonPropertyName("seal_res_pct")]
    public double SealResPct { get; init; } = 0;

    /// <summary>技能 ID 列表。</summary>
    [JsonPropertyName("skill_ids")]
    public List<string> SkillIds { get; init; } = new();

    /// <summary>技能展示名列表（中文展示用）。</summary>
    [JsonPropertyName("skill_names_zh")]
    public List<string> SkillNamesZh { get; init; } = new();

    /// <summary>Gambit Profile ID（可为空/未知）。</summary>
    [JsonPropertyName("gambit_profile_id")]
    public string GambitProfileId { get; init; } = string.Empty;

    /// <summary>Gambit Profile 摘要（中文展示用）。</summary>
    [JsonPropertyName("gambit_summary_zh")]
    public string GambitSummaryZh { get; init; } = string.Empty;

    /// <summary>是否可捕捉。</summary>
    [JsonPropertyName("catchable")]
    public bool Catchable { get; init; } = false;

    /// <summary>宠物模板 ID（0 表示非宠物或未知）。</summary>
    [JsonPropertyName("pet_template_id")]
    public int PetTemplateId { get; init; } = 0;

    /// <summary>元素属性。</summary>
    [JsonPropertyName("element")]
    public string Element { get; init; } = string.Empty;

    /// <summary>变种标签（默认“野怪”）。</summary>
    [JsonPropertyName("variant")]
    public string Variant { get; init; } = "野怪";

    /// <summary>是否变异。</summary>
    [JsonPropertyName("is_mutated")]
    public bool IsMutated { get; init; } = false;
}
