/*
 * Shapes the server's reply to a map movement report and the party battle snapshot it may carry.
 * MapMoveReportResponseDto holds optional corrected position values, an encounter flag, and nested
 * platform, transition and battle objects. The battle object, StartPartyBattleResponseDto, lists
 * players, enemies and pets. Each player entry, PartyBattleCharDto, holds stats, skills, worn
 * equipment entries (PartyBattleFabaoEntryDto) and an extended stats object. No member sets an
 * explicit JSON name, so wire names follow the serializer's settings, and most collection and
 * string members start non-null so an omitted field still yields an empty value.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class MapMoveReportResponseDto
{
    /// <summary>
    /// Nullable text. Each Corrected* value below is also nullable, so a missing correction stays
    /// distinct from a zero coordinate.
    /// </summary>
    public string? AuthorityError { get; set; }
    public int? CorrectedMapId { get; set; }
    public int? CorrectedX { get; set; }
    public int? CorrectedY { get; set; }
    public int? CorrectedNavLayer { get; set; }
    public bool EncounterTriggered { get; set; }

    public MapPlatformStateDto? PlatformState { get; set; }

    public MapTransitionDto? Transition { get; set; }

    /// <summary>
    /// Nested battle snapshot that stays null when the payload has none. EncounterTriggered is a
    /// separate flag and is not derived from it.
    /// </summary>
    public StartPartyBattleResponseDto? Battle { get; set; }
}

public sealed class StartPartyBattleResponseDto
{
    public bool Success { get; set; }
    public string? Reason { get; set; }

    /// <summary>
    /// Both sides default to the same formation name string, so a payload without formation fields
    /// still yields non-empty names.
    /// </summary>
    public string FormationSide1 { get; set; } = "普通";
    public string FormationSide2 { get; set; } = "普通";

    public int FormationSide1Level { get; set; }

    public int FormationSide2Level { get; set; }

    public List<PartyBattleCharDto> Players { get; set; } = [];
    public List<PartyBattleEnemyDto> Enemies { get; set; } = [];
    public List<PartyBattlePetDto> Pets { get; set; } = [];

    /// <summary>
    /// Kept apart from Pets, although both lists use the same pet DTO type.
    /// </summary>
    public List<PartyBattlePetDto> CarriedBenchPets { get; set; } = [];

    public List<string> SortieSkipped { get; set; } = [];
}

public sealed class PartyBattleFabaoEntryDto
{
    public int Slot { get; set; }
    public int ItemId { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Level { get; set; }
    public int Realm { get; set; }
    public int Aura { get; set; }
    public bool IsLingBao { get; set; }
    /// <summary>
    /// These three attribute fields are nullable, so an entry may lack any of them.
    /// </summary>
    public List<string>? LiangYi { get; set; }
    public string? SiXiang { get; set; }
    public string? WuXing { get; set; }
}

public sealed class PartyBattleCharDto
{
    public long Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string School { get; set; } = string.Empty;

    public int Level { get; set; }

    public int WeaponLevel { get; set; }

    public int WeaponSubClass { get; set; }

    public bool HasMatchedDualAxe { get; set; }

    public int Constitution { get; set; }

    public int Magic { get; set; }
    public int Strength { get; set; }
    public int Stamina { get; set; }
    public int Agility { get; set; }

    public int MaxHp { get; set; }

    /// <summary>
    /// TrueMaxHp is carried separately from MaxHp, and nothing here keeps the two related.
    /// </summary>
    public int TrueMaxHp { get; set; }

    public int MaxMp { get; set; }

    public int Hp { get; set; }

    public int Mp { get; set; }

    public int Fury { get; set; }

    public int Damage { get; set; }
    public int MagicDamage { get; set; }
    public int Defense { get; set; }
    public int MagicDefense { get; set; }
    public int Hit { get; set; }

    public int Speed { get; set; }

    public int Dodge { get; set; }

    public int LingPower { get; set; }

    public int WeaponDamage { get; set; }

    public int FixedCritLevel { get; set; }

    public int AntiFixedCritLevel { get; set; }

    public int QiXiSpellRateBps { get; set; }

    public int CutePetShapeId { get; set; }

    public bool CutePetVisible { get; set; }

    /// <summary>
    /// Both worn lists are nullable, unlike Skills, so null and empty are both possible.
    /// </summary>
    public List<PartyBattleFabaoEntryDto>? WornFabaos { get; set; }
    public List<PartyBattleFabaoEntryDto>? WornLingBaos { get; set; }

    /// <summary>
    /// Initialized to a new instance so Ext is non-null even when the payload omits it.
    /// </summary>
    public ExtendedCombatStatsDto Ext { get; set; } = new();

    /// <summary>
    /// Defaults to 99 when the payload does not set it.
    /// </summary>
    public int PetCarryFreeSlots { get; set; } = 99;

    public List<PartyBattleSkillDto> Skills { get; set; } = [];

    public string Race { get; set; } = string.Empty;

    public string Model { get; set; } = string.Empty;

    public string WeaponModel { get; set; } = string.Empty;
    public string CutePetName { get; set; } = string.Empty;
    /// <summary>
    /// Both JSON-text fields default to an empty JSON object rather than null or an empty string.
    /// </summary>
    public string MeridianJson { get; set; } = "{}";
    public string CultivationExtJson { get; set; } = "{}";
}
