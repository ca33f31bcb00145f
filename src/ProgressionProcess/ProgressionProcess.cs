/*
 * Defines the JSON shape of a role roster configuration: a top-level document holding a schema
 * version, two numeric settings and lists of role definitions and recruit slots. Both records are
 * written as explicit immutable records whose constructor parameters share the property names, so
 * System.Text.Json can build them through the constructor while the JsonPropertyName attributes
 * map the snake_case keys. Neither record checks its input, and whatever the deserializer or
 * caller passes is stored as is.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ProgressionProcess;

/// <summary>
/// As a record, equality compares each property with its default comparer, so the list properties
/// compare by reference: two documents read from identical JSON are not equal.
/// </summary>
public sealed record RoleRosterConfigDocument
{
    /// <summary>
    /// Parameter names must stay identical to the property names, case aside, because
    /// System.Text.Json binds constructor parameters by matching them to properties; renaming one
    /// stops that value from being read.
    /// </summary>
    public RoleRosterConfigDocument(string SchemaVersion, int MaxActivePartySize, int DefaultSectComprehensionTarget, IReadOnlyList<RoleDefinition> Roles, IReadOnlyList<RecruitSlotDefinition> RecruitSlots)
    {
        this.SchemaVersion = SchemaVersion;
        this.MaxActivePartySize = MaxActivePartySize;
        this.DefaultSectComprehensionTarget = DefaultSectComprehensionTarget;
        this.Roles = Roles;
        this.RecruitSlots = RecruitSlots;
    }

    [JsonPropertyName("schema_version")]
    public string SchemaVersion { get; init; }

    [JsonPropertyName("max_active_party_size")]
    public int MaxActivePartySize { get; init; }

    [JsonPropertyName("default_sect_comprehension_target")]
    public int DefaultSectComprehensionTarget { get; init; }

    /// <summary>
    /// Keeps the very list instance passed in rather than a copy, so whoever holds a mutable
    /// reference to it can still change its contents.
    /// </summary>
    [JsonPropertyName("roles")]
    public IReadOnlyList<RoleDefinition> Roles { get; init; }

    [JsonPropertyName("recruit_slots")]
    public IReadOnlyList<RecruitSlotDefinition> RecruitSlots { get; init; }

    /// <summary>
    /// Outputs values in constructor order, which enables positional deconstruction such as var
    /// (version, maxParty, target, roles, slots) = document.
    /// </summary>
    public void Deconstruct(out string SchemaVersion, out int MaxActivePartySize, out int DefaultSectComprehensionTarget, out IReadOnlyList<RoleDefinition> Roles, out IReadOnlyList<RecruitSlotDefinition> RecruitSlots)
    {
        SchemaVersion = this.SchemaVersion;
        MaxActivePartySize = this.MaxActivePartySize;
        DefaultSectComprehensionTarget = this.DefaultSectComprehensionTarget;
        Roles = this.Roles;
        RecruitSlots = this.RecruitSlots;
    }
}

public sealed record RoleDefinition
{
    /// <summary>
    /// Follows the same binding rule as the document record. No argument is checked, so a JSON key
    /// that is absent leaves a string or list null and a number zero.
    /// </summary>
    public RoleDefinition(string RoleId, int RoleNumber, string NameZh, string Race, string Gender, string InitialSectId, string InitialSectNameZh, int RecruitSlotIndex, int RecruitChapter, string RecruitSceneZh, string TacticalRoleZh, string YingShenTuStoryId, IReadOnlyList<string> Streams, IReadOnlyList<string> CoreSectSkills, IReadOnlyList<string> PersonalityBanterTags, string UnselectedDestinySummaryZh)
    {
        this.RoleId = RoleId;
        this.RoleNumber = RoleNumber;
        this.NameZh = NameZh;
        this.Race = Race;
        this.Gender = Gender;
        this.InitialSectId = InitialSectId;
        this.InitialSectNameZh = InitialSectNameZh;
        this.RecruitSlotIndex = RecruitSlotIndex;
        this.RecruitChapter = RecruitChapter;
        this.RecruitSceneZh = RecruitSceneZh;
        this.TacticalRoleZh = TacticalRoleZh;
        this.YingShenTuStoryId = YingShenTuStoryId;
        this.Streams = Streams;
        this.CoreSectSkills = CoreSectSkills;
        this.PersonalityBanterTags = PersonalityBanterTags;
        this.UnselectedDestinySummaryZh = UnselectedDestinySummaryZh;
    }

    [JsonPropertyName("role_id")]
    public string RoleId { get; init; }

    [JsonPropertyName("role_number")]
    public int RoleNumber { get; init; }

    [JsonPropertyName("name_zh")]
    public string NameZh { get; init; }

    [JsonPropertyName("race")]
    public string Race { get; init; }

    [JsonPropertyName("gender")]
    public string Gender { get; init; }

    [JsonPropertyName("initial_sect_id")]
    public string InitialSectId { get; init; }

    [JsonPropertyName("initial_sect_name_zh")]
    public string InitialSectNameZh { get; init; }

    /// <summary>
    /// Stored as read; nothing here ties this index to a position in the document's RecruitSlots
    /// list or checks that it is in range.
    /// </summary>
    [JsonPropertyName("recruit_slot_index")]
    public int RecruitSlotIndex { get; init; }

    [JsonPropertyName("recruit_chapter")]
    public int RecruitChapter { get; init; }

    [JsonPropertyName("recruit_scene_zh")]
    public string RecruitSceneZh { get; init; }

    [JsonPropertyName("tactical_role_zh")]
    public string TacticalRoleZh { get; init; }

    [JsonPropertyName("ying_shen_tu_story_id")]
    public string YingShenTuStoryId { get; init; }

    /// <summary>
    /// Like the document's lists, these three string lists are kept without copying and take part
    /// in record equality by reference.
    /// </summary>
    [JsonPropertyName("streams")]
    public IReadOnlyList<string> Streams { get; init; }

    [JsonPropertyName("core_sect_skills")]
    public IReadOnlyList<string> CoreSectSkills { get; init; }

    [JsonPropertyName("personality_banter_tags")]
    public IReadOnlyList<string> PersonalityBanterTags { get; init; }

    [JsonPropertyName("unselected_destiny_summary_zh")]
    public string UnselectedDestinySummaryZh { get; init; }

    /// <summary>
    /// Mirrors the sixteen constructor parameters in the same order; positional deconstruction at
    /// call sites depends on that order.
    /// </summary>
    public void Deconstruct(out string RoleId, out int RoleNumber, out string NameZh, out string Race, out string Gender, out string InitialSectId, out string InitialSectNameZh, out int RecruitSlotIndex, out int RecruitChapter, out string RecruitSceneZh, out string TacticalRoleZh, out string YingShenTuStoryId, out IReadOnlyList<string> Streams, out IReadOnlyList<string> CoreSectSkills, out IReadOnlyList<string> PersonalityBanterTags, out string UnselectedDestinySummaryZh)
    {
        RoleId = this.RoleId;
        RoleNumber = this.RoleNumber;
        NameZh = this.NameZh;
        Race = this.Race;
        Gender = this.Gender;
        InitialSectId = this.InitialSectId;
        InitialSectNameZh = this.InitialSectNameZh;
        RecruitSlotIndex = this.RecruitSlotIndex;
        RecruitChapter = this.RecruitChapter;
        RecruitSceneZh = this.RecruitSceneZh;
        TacticalRoleZh = this.TacticalRoleZh;
        YingShenTuStoryId = this.YingShenTuStoryId;
        Streams = this.Streams;
        CoreSectSkills = this.CoreSectSkills;
        PersonalityBanterTags = this.PersonalityBanterTags;
        UnselectedDestinySummaryZh = this.UnselectedDestinySummaryZh;
    }
}
