/*
 * Wraps one BattlePet with battle-time totals for potentials, base attributes and growth, plus
 * typed equipment bonuses; the totals start at zero and nothing here computes them.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Entities;

/// <summary>
/// 战时宠物字段扩展
/// 包原 Pet + 总潜能/装备加成等战时状态
/// </summary>
public sealed class BattlePetRuntime
{
    /// <summary>
    /// Excluded from JSON, so serializing the wrapper emits only the totals and the equipment
    /// bonuses.
    /// </summary>
    [JsonIgnore]
    public BattlePet Pet { get; }

    [JsonPropertyName("total_attack_potential")]
    public int TotalAttackPotential { get; set; }

    [JsonPropertyName("total_defense_potential")]
    public int TotalDefensePotential { get; set; }

    [JsonPropertyName("total_hp_potential")]
    public int TotalHpPotential { get; set; }

    [JsonPropertyName("total_mp_potential")]
    public int TotalMpPotential { get; set; }

    [JsonPropertyName("total_speed_potential")]
    public int TotalSpeedPotential { get; set; }

    [JsonPropertyName("total_dodge_potential")]
    public int TotalDodgePotential { get; set; }

    [JsonPropertyName("total_constitution")]
    public int TotalConstitution { get; set; }

    [JsonPropertyName("total_magic")]
    public int TotalMagic { get; set; }

    [JsonPropertyName("total_strength")]
    public int TotalStrength { get; set; }

    [JsonPropertyName("total_stamina")]
    public int TotalStamina { get; set; }

    [JsonPropertyName("total_agility")]
    public int TotalAgility { get; set; }

    [JsonPropertyName("total_growth")]
    public double TotalGrowth { get; set; }

    /// <summary>
    /// Serialized under equipment_attrs_typed, a key distinct from the pet's own equipment_attrs
    /// dictionary.
    /// </summary>
    [JsonPropertyName("equipment_attrs_typed")]
    public PetEquipmentAttrs EquipmentAttrs { get; set; } = new();

    public BattlePetRuntime(BattlePet pet)
    {
        // A null pet throws at construction, and the getter-only property keeps the wrapper bound
        // to that one pet.
        Pet = pet ?? throw new ArgumentNullException(nameof(pet));
    }
}
