/*
 * Holds two immutable records: a recruit slot definition read from JSON with snake_case keys, and
 * a flat per-role state row covering atlas unlock, recruitment, party placement and sect-skill
 * progress.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ProgressionProcess;

/// <summary>
/// Each positional parameter's property carries its JSON key, so System.Text.Json can bind it
/// through the primary constructor. Record equality compares CandidateRoleIds by reference, not by
/// its contents.
/// </summary>
public sealed record RecruitSlotDefinition(
    [property: JsonPropertyName("slot_index")] int SlotIndex,
    [property: JsonPropertyName("chapter_index")] int ChapterIndex,
    [property: JsonPropertyName("chapter_title_zh")] string ChapterTitleZh,
    [property: JsonPropertyName("level_range_zh")] string LevelRangeZh,
    [property: JsonPropertyName("tactical_theme_zh")] string TacticalThemeZh,
    [property: JsonPropertyName("unlock_story_flag")] string UnlockStoryFlag,
    [property: JsonPropertyName("candidate_role_ids")] IReadOnlyList<string> CandidateRoleIds);

/// <summary>
/// Has no serialization attributes; as a record, two instances are equal only when all fourteen
/// values match.
/// </summary>
public sealed record RoleAtlasSlotState(
    string RoleId,
    int RoleNumber,
    string NameZh,
    string InitialSectId,
    string InitialSectNameZh,
    int RecruitSlotIndex,
    bool IsUnlockedInAtlas,
    bool IsRecruitedInCurrentLife,
    bool IsActiveInParty,
    int PartyOrderIndex,
    long CharacterId,
    int CharacterLevel,
    int SectSkillComprehensionCount,
    int EffectiveSectSkillLevel);
