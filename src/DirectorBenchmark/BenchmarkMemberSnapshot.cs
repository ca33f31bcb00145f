/*
 * Holds one party member's stats, gear, skills and pets as an immutable record whose properties
 * can only be set when the record is created, through init accessors. The string and list
 * properties default to empty values, so a snapshot built with an object initializer holds no null
 * in them unless a caller sets one.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Battle;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.DirectorBenchmark;

/// <summary>
/// Record equality compares each property, but the list properties and ExtendedStats compare by
/// reference, so two snapshots with equal but separately built lists are not equal. A with
/// expression copies those references rather than the lists.
/// </summary>
public sealed record BenchmarkMemberSnapshot
{
    public long MemberId { get; init; }
    public int SlotIndex { get; init; }
    public string Name { get; init; } = string.Empty;
    public int Level { get; init; }
    public string School { get; init; } = string.Empty;
    public string Race { get; init; } = string.Empty;
    public string Model { get; init; } = string.Empty;
    public string Role { get; init; } = string.Empty;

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
    public int LingPower { get; init; }
    public int MagicDamage { get; init; }
    public int MagicDefense { get; init; }
    public int Speed { get; init; }
    /// <summary>
    /// The only floating-point stat; every other numeric stat is an integer.
    /// </summary>
    public double AtbEffectiveRate { get; init; }
    public int Dodge { get; init; }
    public int WeaponDamage { get; init; }
    public int AttackCultivation { get; init; }
    public int MagicCultivation { get; init; }
    public int PhysicalDefenseCultivation { get; init; }
    public int MagicDefenseCultivation { get; init; }
    public int CultivationCap { get; init; }
    public int GemGrade { get; init; }
    public int ArmorGemGrade { get; init; }
    public int GemCap { get; init; }
    public int EquipLevelBracket { get; init; }
    public bool HasJingZhiEffect { get; init; }
    public int GreenPrimaryBonus { get; init; }
    public int GreenSecondaryBonus { get; init; }
    public int SchoolSkillLevel { get; init; }
    public IReadOnlyList<string> SpecialEffects { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> CoreActiveSkills { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> PassiveBonusSkills { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Each snapshot gets its own new ExtendedCombatStatsDto when none is given, so records never
    /// share a default instance.
    /// </summary>
    public ExtendedCombatStatsDto ExtendedStats { get; init; } = new();

    /// <summary>
    /// Unlike the other string properties, this one defaults to a fixed non-empty value rather than
    /// an empty string.
    /// </summary>
    public string Gender { get; init; } = "男";
    public string SuitEffectType { get; init; } = string.Empty;
    public string SuitEffectName { get; init; } = string.Empty;
    public int SuitPieces { get; init; }
    public string ZhongLingShiTrait { get; init; } = string.Empty;
    public int ZhongLingShiGrade { get; init; }
    public string YuPoYinDesc { get; init; } = string.Empty;
    public string YuPoYangDesc { get; init; } = string.Empty;
    public IReadOnlyList<string> SpecialSkills { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Defaults to an empty array, so callers can enumerate the pets without a null check.
    /// </summary>
    public IReadOnlyList<BenchmarkPetSnapshot> PetMatrix { get; init; } = Array.Empty<BenchmarkPetSnapshot>();
}
