/*
 * Defines the data contracts for a battle session. A start request returns a session id, the first
 * event streams, a state snapshot and the next actor. Action requests against that session return
 * more event streams, a fresh snapshot and the next actor, along with optional timeline and script
 * data. An exit request returns the characters' updated values. Snapshots hold units and statuses.
 * Optional presentation data is omitted from serialized JSON when it is null.
 */
using System.Collections.Generic;
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Scene;
using Lordemex.SharedLogic.BattleProcess.Status;
using Lordemex.SharedLogic.BattleProcess.Stream;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Script;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Starting position is a map id plus tile X/Y and a facing; because ChosenTier is nullable, an
/// omitted tier stays distinguishable from an explicit 0.
/// </summary>
public sealed class BattleSessionStartRequestDto
{
    public int MapId { get; set; }
    public int OriginTileX { get; set; }
    public int OriginTileY { get; set; }
    public int OriginFacing { get; set; }
    public string? LeadMonsterName { get; set; }
    public int LeadMonsterLevel { get; set; }
    public int BattleType { get; set; }
    public string? EncounterId { get; set; }
    public int? ChosenTier { get; set; }
}

public sealed class BattleSessionStartResponseDto
{
    public bool Success { get; set; }
    public string? Reason { get; set; }
    /// <summary>
    /// SessionId defaults to an empty string instead of null, so a response built without setting
    /// it still serializes a string value.
    /// </summary>
    public string SessionId { get; set; } = string.Empty;
    /// <summary>
    /// Collections and the snapshot start out initialized, so consumers can iterate them without
    /// null checks even when the builder never fills them.
    /// </summary>
    public List<BattleEventStream> InitialEventStreams { get; set; } = [];
    public BattleSessionSnapshotDto Snapshot { get; set; } = new();
    public string? NextActorInstanceId { get; set; }
    public bool NextActorRequiresPlayerInput { get; set; }
    public bool IsBattleEnded { get; set; }
    public string? Winner { get; set; }
    public List<SummonablePetDto> SummonablePets { get; set; } = [];
    public List<ItemSummaryData> BattleItems { get; set; } = [];
    public bool MoreActionsPending { get; set; }

    /// <summary>
    /// ActorViews is nullable and left out of the JSON when null, and it is written and read
    /// through PreserveKeyDictionaryConverter rather than the default dictionary handling.
    /// </summary>
    [JsonPropertyName("actor_views")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(PreserveKeyDictionaryConverter<ModelEntityViewDto>))]
    public Dictionary<string, ModelEntityViewDto>? ActorViews { get; set; }

    [JsonPropertyName("model_bindings")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<ModelBindingDto>? ModelBindings { get; set; }

    [JsonPropertyName("battle_visuals")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public BattleVisualBootstrapDto? BattleVisuals { get; set; }

    [JsonPropertyName("legacy_visuals")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public BattleLegacyVisualSliceDto? LegacyVisuals { get; set; }

    /// <summary>
    /// Because only null is skipped, an empty list is still written as [] while null drops the key,
    /// so a reader can tell "no errors reported" from "not supplied".
    /// </summary>
    [JsonPropertyName("initial_presentation_errors")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<string>? InitialPresentationErrors { get; set; }
}

public sealed class SummonablePetDto
{
    public string AuthCode { get; set; } = string.Empty;
    public long PetId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public int Level { get; set; }
    public bool IsMutated { get; set; }
    public bool IsAdvanced { get; set; }
    public int VariantColorIndex { get; set; }
    public int MengyingThemeId { get; set; }
    public int ChildJinyiShapeId { get; set; }
    public bool HasAccessory { get; set; }
    public int AccessoryColorIndex { get; set; }
    public int Lifespan { get; set; }
    public int Hp { get; set; }
    public int MaxHp { get; set; }
    public string Kind { get; set; } = string.Empty;
    /// <summary>
    /// CanSummon defaults to true, so a pet counts as summonable unless whoever builds the DTO sets
    /// it to false.
    /// </summary>
    public bool CanSummon { get; set; } = true;
    /// <summary>未通过的硬拒原因码；空表示可召唤。</summary>
    public List<string> RejectReasons { get; set; } = [];
    /// <summary>
    /// ModelView is omitted from the JSON when null, like the other model-view fields.
    /// </summary>
    [JsonPropertyName("model_view")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ModelEntityViewDto? ModelView { get; set; }
}

/// <summary>
/// Carries the SessionId returned by the start response together with the acting unit; TargetSlot
/// defaults to 0 when it is not set, and MultiCast is null unless several skill casts are sent.
/// </summary>
public sealed class BattleSessionActionRequestDto
{
    public string SessionId { get; set; } = string.Empty;
    public string ActorInstanceId { get; set; } = string.Empty;
    public string ActionType { get; set; } = string.Empty;
    public string? SkillId { get; set; }
    public string? TargetInstanceId { get; set; }
    public string? ItemId { get; set; }
    public int TargetSlot { get; set; }
    public bool IsAuto { get; set; }
    public bool IsStep { get; set; }
    public bool AutoResolve { get; set; }
    public PresentationViewContext? PresentationView { get; set; }
    public bool ResumeReady { get; set; }
    public List<MultiCastEntryDto>? MultiCast { get; set; }
}

/// <summary>
/// One entry of a multi-cast request: a required skill id with an optional target, which may be
/// null.
/// </summary>
public sealed class MultiCastEntryDto
{
    public string SkillId { get; set; } = string.Empty;
    public string? TargetInstanceId { get; set; }
}

public sealed class BattleSessionActionResponseDto
{
    public List<BattleEventStream> EventStreams { get; set; } = [];
    public BattleSessionSnapshotDto Snapshot { get; set; } = new();
    public bool Success { get; set; }
    public string? Reason { get; set; }
    public string? NextActorInstanceId { get; set; }
    public bool NextActorRequiresPlayerInput { get; set; }
    public bool IsBattleEnded { get; set; }
    public string? Winner { get; set; }
    public List<SummonablePetDto> SummonablePets { get; set; } = [];
    /// <summary>
    /// Timeline and ActionScript have no per-property ignore condition, unlike the visual fields
    /// below, so they carry no WhenWritingNull attribute.
    /// </summary>
    [JsonPropertyName("timeline")]
    public ActionTimeline? Timeline { get; set; }
    [JsonPropertyName("action_script")]
    public ActionScript? ActionScript { get; set; }
    /// <summary>
    /// Defaults to 1 rather than 0, so a response that never sets it still reports a single action
    /// for the next actor.
    /// </summary>
    public int NextActorMultiCastCount { get; set; } = 1;
    public bool MoreActionsPending { get; set; }

    [JsonPropertyName("actor_views")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(PreserveKeyDictionaryConverter<ModelEntityViewDto>))]
    public Dictionary<string, ModelEntityViewDto>? ActorViews { get; set; }

    [JsonPropertyName("model_bindings")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<ModelBindingDto>? ModelBindings { get; set; }

    /// <summary>
    /// ContentWaiting has no ignore condition, so the key is written even when the value is false.
    /// </summary>
    [JsonPropertyName("content_waiting")]
    public bool ContentWaiting { get; set; }

    [JsonPropertyName("battle_visuals")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public BattleVisualBootstrapDto? BattleVisuals { get; set; }

    [JsonPropertyName("legacy_visuals")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public BattleLegacyVisualSliceDto? LegacyVisuals { get; set; }

    public List<BattleCharResultDto> UpdatedCharacters { get; set; } = [];

    [JsonPropertyName("initial_presentation_errors")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<string>? InitialPresentationErrors { get; set; }

    /// <summary>
    /// PresentationError is a single nullable string, separate from the InitialPresentationErrors
    /// list above.
    /// </summary>
    public string? PresentationError { get; set; }
}

public sealed class BattleCharResultDto
{
    /// <summary>
    /// Exp is a long while the other stats are int.
    /// </summary>
    public long CharacterId { get; set; }
    public int Hp { get; set; }
    public int Mp { get; set; }
    public int Rage { get; set; }
    public int HpCap { get; set; }
    public long Exp { get; set; }
}

public sealed class BattleSessionExitRequestDto
{
    public string SessionId { get; set; } = string.Empty;

    /// <summary>
    /// When a request omits Reason, deserialization keeps this initializer, so the value is
    /// "PlayerExit" unless the client sends another.
    /// </summary>
    public string Reason { get; set; } = "PlayerExit";
}

public sealed class BattleSessionExitResponseDto
{
    public bool Success { get; set; }
    public string? Reason { get; set; }
    public List<BattleCharResultDto> UpdatedCharacters { get; set; } = [];
}

public sealed class BattleSessionSnapshotDto
{
    public int BattleType { get; set; }
    public bool ForbidEscape { get; set; }
    public int BattleCategory { get; set; }
    public int CurrentRound { get; set; }
    public int TickCount { get; set; }
    public bool IsNight { get; set; }
    /// <summary>
    /// Both formation names default to the same literal, so a snapshot built without formations
    /// still has non-null strings for each side.
    /// </summary>
    public string FormationSide1 { get; set; } = "普通";
    public string FormationSide2 { get; set; } = "普通";
    public List<BattleSessionUnitDto> Units { get; set; } = [];
    /// <summary>
    /// Both resume maps are nullable and keyed by int; null means no resume data was supplied.
    /// </summary>
    public Dictionary<int, float>? ResumeActionBars { get; set; }
    public Dictionary<int, int>? ResumeActionCounts { get; set; }
}

public sealed class BattleSessionStatusDto
{
    public string Name { get; set; } = "";
    /// <summary>
    /// Status fields are kept as raw JsonElement values rather than bound to typed properties, so
    /// readers must check each element's kind before they read it.
    /// </summary>
    public Dictionary<string, JsonElement> Fields { get; set; } = new();
    public int RemainingDuration { get; set; }
    public DurationMode DurationMode { get; set; }
    public int Layer { get; set; }
    public bool Permanent { get; set; }
    public int ShieldValue { get; set; }
    public int SourceSkillId { get; set; }
    public bool Cp { get; set; }
}
