/*
 * Holds one pet's identity, stats, owner cultivation levels, skills and potentials as an immutable
 * value for the director benchmark. Every property is init-only, so values are fixed once the
 * object initializer runs, and variants are made with `with` expressions.
 */
namespace Lordemex.SharedLogic.DirectorBenchmark;

/// <summary>
/// Record equality compares each property, but the two list properties compare by reference, so
/// snapshots holding equal skill or pill contents in different list instances are not equal.
/// </summary>
public sealed record BenchmarkPetSnapshot
{
    public long PetId { get; init; }
    public string AuthCode { get; init; } = string.Empty;
    public long OwnerMemberId { get; init; }
    public int SlotIndex { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Model { get; init; } = string.Empty;
    public string PetRole { get; init; } = "phys";
    public string Element { get; init; } = "金";
    public int Level { get; init; }
    public double Growth { get; init; }
    public int Constitution { get; init; }
    public int Magic { get; init; }
    public int Strength { get; init; }
    public int Stamina { get; init; }
    public int Agility { get; init; }
    public int MaxHp { get; init; }
    public int MaxMp { get; init; }
    public int Damage { get; init; }
    public int Hit { get; init; }
    public int Defense { get; init; }
    public int MagicPower { get; init; }
    public int MagicDamage { get; init; }
    public int MagicDefense { get; init; }
    public int Speed { get; init; }
    public double AtbEffectiveRate { get; init; }
    public int OwnerAttackCultivation { get; init; }
    public int OwnerMagicCultivation { get; init; }
    public int OwnerPhysicalDefenseCultivation { get; init; }
    public int OwnerMagicDefenseCultivation { get; init; }
    public int SpiritStoneLevel { get; init; }
    /// <summary>
    /// Defaults to an empty collection, so an unset list is never null unless null is assigned
    /// explicitly.
    /// </summary>
    public IReadOnlyList<string> Skills { get; init; } = [];
    public string MatrixRole { get; init; } = "S0_主战";
    public bool IsActive { get; init; } = true;
    public bool IsLianYao { get; init; }
    public string RarityZh { get; init; } = "普通";
    public int SuperSkillCount { get; init; }
    public IReadOnlyList<string> InnerPills { get; init; } = [];
    public int StarLevel { get; init; }
    public string Form { get; init; } = "none";
    public string TacticalArchetype { get; init; } = "phys_bruiser";
    public int AttackPotential { get; init; }
    public int DefensePotential { get; init; }
    public int HpPotential { get; init; }
    public int MpPotential { get; init; }
    public int SpeedPotential { get; init; }
    public int DodgePotential { get; init; }
    /// <summary>
    /// Kept as raw text; nothing in this record parses or validates it.
    /// </summary>
    public string AllocatedPointsJson { get; init; } = string.Empty;
}
