/*
 * Holds one flat record of a character's combat attribute values: integer stats, current and
 * maximum pools, integer ratings, double-valued percentages and a timestamp. Each property carries
 * an explicit JsonPropertyName, so its key stays fixed under whatever naming policy the serializer
 * uses. This type only stores these values and does not compute or check any of them.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

[Serializable]
public class CharacterDerivedDto
{
    /// <summary>
    /// Identifier of this record itself, distinct from CharacterId below, which names the character
    /// the values belong to.
    /// </summary>
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("hit")]
    public int Hit { get; set; }

    [JsonPropertyName("damage")]
    public int Damage { get; set; }

    [JsonPropertyName("defense")]
    public int Defense { get; set; }

    [JsonPropertyName("speed")]
    public int Speed { get; set; }

    [JsonPropertyName("battle_speed")]
    public int BattleSpeed { get; set; }

    [JsonPropertyName("spirit")]
    public int Spirit { get; set; }

    [JsonPropertyName("dodge")]
    public int Dodge { get; set; }

    /// <summary>
    /// MaxHp and HpCap are two separate integers, and nothing in this type links them or limits
    /// CurrentHp to either of them, so any such rule sits with whoever fills the record.
    /// </summary>
    [JsonPropertyName("max_hp")]
    public int MaxHp { get; set; }

    [JsonPropertyName("hp_cap")]
    public int HpCap { get; set; }

    [JsonPropertyName("max_mp")]
    public int MaxMp { get; set; }

    [JsonPropertyName("current_hp")]
    public int CurrentHp { get; set; }

    [JsonPropertyName("current_mp")]
    public int CurrentMp { get; set; }

    [JsonPropertyName("current_rage")]
    public int CurrentRage { get; set; }

    /// <summary>
    /// The initializer sets 150 on a newly built instance. System.Text.Json keeps that value when a
    /// payload has no max_rage key, but an explicit 0 in the JSON replaces it.
    /// </summary>
    [JsonPropertyName("max_rage")]
    public int MaxRage { get; set; } = 150;

    [JsonPropertyName("fixed_damage")]
    public int FixedDamage { get; set; }

    [JsonPropertyName("pierce_level")]
    public int PierceLevel { get; set; }

    [JsonPropertyName("berserk_level")]
    public int BerserkLevel { get; set; }

    [JsonPropertyName("physical_crit_level")]
    public int PhysicalCritLevel { get; set; }

    [JsonPropertyName("anti_physical_crit_level")]
    public int AntiPhysicalCritLevel { get; set; }

    [JsonPropertyName("magic_crit_level")]
    public int MagicCritLevel { get; set; }

    [JsonPropertyName("anti_magic_crit_level")]
    public int AntiMagicCritLevel { get; set; }

    [JsonPropertyName("magic_damage_result")]
    public int MagicDamageResult { get; set; }

    [JsonPropertyName("seal_hit_level")]
    public int SealHitLevel { get; set; }

    [JsonPropertyName("anti_seal_level")]
    public int AntiSealLevel { get; set; }

    [JsonPropertyName("block")]
    public int Block { get; set; }

    [JsonPropertyName("hp_recover_effect")]
    public int HpRecoverEffect { get; set; }

    [JsonPropertyName("heal_power")]
    public int HealPower { get; set; }

    [JsonPropertyName("magic_damage")]
    public int MagicDamage { get; set; }

    [JsonPropertyName("magic_defense")]
    public int MagicDefense { get; set; }

    [JsonPropertyName("fa_fang")]
    public int FaFang { get; set; }

    [JsonPropertyName("fa_shang")]
    public int FaShang { get; set; }

    /// <summary>
    /// From here on the values are doubles rather than ints. They sit beside the integer level
    /// fields above, but this type does no conversion between a level and a percent.
    /// </summary>
    [JsonPropertyName("pierce_percent")]
    public double PiercePercent { get; set; }

    [JsonPropertyName("frenzy_percent")]
    public double FrenzyPercent { get; set; }

    [JsonPropertyName("physical_crit_percent")]
    public double PhysicalCritPercent { get; set; }

    [JsonPropertyName("spell_crit_percent")]
    public double SpellCritPercent { get; set; }

    [JsonPropertyName("anti_physical_crit_percent")]
    public double AntiPhysicalCritPercent { get; set; }

    [JsonPropertyName("anti_magic_crit_percent")]
    public double AntiMagicCritPercent { get; set; }

    [JsonPropertyName("seal_hit_percent")]
    public double SealHitPercent { get; set; }

    [JsonPropertyName("anti_seal_percent")]
    public double AntiSealPercent { get; set; }

    /// <summary>
    /// Read as a DateTime: a trailing Z gives a UTC Kind, a numeric offset gives a Local Kind, and
    /// no suffix gives Unspecified. This matters when the value is compared against a clock.
    /// </summary>
    [JsonPropertyName("last_calculated_at")]
    public DateTime LastCalculatedAt { get; set; }
}
