/*
 * String keys and enumerations for skills. AttributeModKeys and TargetSortKeys share some text:
 * "defense", "magic_defense" and "speed" appear in both. AttributeModKeys.Damage also equals
 * EventTypes.Damage, so these keys compare equal wherever they meet.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Skill;

/// <summary>
/// Damage, magic damage and fixed damage each have a flat key, a pct key and a correction key.
/// </summary>
public static class AttributeModKeys
{
    public const string Damage = "damage";
    public const string MagicDamage = "magic_damage";
    public const string Defense = "defense";
    public const string MagicDefense = "magic_defense";
    public const string DamagePct = "damage_pct";
    public const string MagicDamagePct = "magic_damage_pct";
    public const string Correction = "correction";
    public const string MagicCorrection = "magic_correction";
    public const string FixedDamage = "fixed_damage";
    public const string FixedDamagePct = "fixed_damage_pct";
    public const string FixedCorrection = "fixed_correction";
    public const string Dodge = "dodge";
    public const string MaxHp = "max_hp";
    public const string Speed = "speed";
}

/// <summary>
/// The member names are non-ASCII identifiers, and the converter writes them out by those names.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum EquipSkillTriggerMode
{
    被动,
    主动
}

/// <summary>
/// Values run from 1 to 10. MagicAttack is an alias with the same value, 2, as Magic, so both names
/// parse to one value, and a value of 2 prints as only one of the two names.
/// </summary>
public enum SkillType
{
    Physical = 1,
    Magic = 2,
    FixedDamage = 3,
    Heal = 4,
    Seal = 5,
    Buff = 6,
    Passive = 7,
    NormalAttack = 8,
    Defend = 9,
    Protect = 10,
    MagicAttack = Magic
}

public static class TargetSortKeys
{
    public const string Speed = "speed";
    public const string HpRemaining = "hp_remaining";
    public const string HpPercent = "hp_percent";
    public const string MpRemaining = "mp_remaining";
    public const string MpPercent = "mp_percent";
    public const string Wrath = "wrath";
    public const string PhysicalAttack = "physical_attack";
    public const string PhysicalDefense = "physical_defense";
    public const string MagicAttack = "magic_attack";
    public const string MagicDefense = "magic_defense";
    public const string Attack = "attack";
    public const string Defense = "defense";
    public const string HitRate = "hit_rate";
    public const string EvasionRate = "evasion_rate";
    public const string SlotIndex = "slot_index";
    public const string Random = "random";
}
