/*
 * Defines the System.Text.Json-mapped configuration for the soudache extraction mode and an
 * immutable record for the outcome of one stealth step. The root document holds entry NPCs, tiers,
 * rules and map anchors, and each property is bound to a snake_case JSON key. Every list and
 * nested object starts initialized, so JSON that lacks a key still yields an empty list or default
 * object.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ExtractionProcess;

#region Domain Representation Types
public sealed class SoudacheMapAnchorsConfig
{
    [JsonPropertyName("spawn_candidates")]
    public List<GridCoord> SpawnCandidates { get; set; } = new();

    [JsonPropertyName("portal_candidates")]
    public List<GridCoord> PortalCandidates { get; set; } = new();

    [JsonPropertyName("chest_candidates")]
    public List<GridCoord> ChestCandidates { get; set; } = new();

    [JsonPropertyName("patrol_routes")]
    public List<SoudachePatrolRouteAnchor> PatrolRoutes { get; set; } = new();
}

public sealed class SoudacheConfigDocument
{
    [JsonPropertyName("schema_version")]
    public string SchemaVersion { get; set; } = "1.0.0";

    [JsonPropertyName("system_domain")]
    public string SystemDomain { get; set; } = "gp.hardcore.soudache";

    [JsonPropertyName("entry_npcs")]
    public List<SoudacheEntryNpcConfig> EntryNpcs { get; set; } = new();

    [JsonPropertyName("tiers")]
    public List<SoudacheTierConfig> Tiers { get; set; } = new();

    [JsonPropertyName("rules")]
    public SoudacheRulesConfig Rules { get; set; } = new();

    [JsonPropertyName("map_anchors")]
    public SoudacheMapAnchorsConfig MapAnchors { get; set; } = new();
}

/// <summary>
/// As a positional record, two results are equal only when all eight values match, and AlertPushes
/// is compared by list reference, not by contents.
/// </summary>
public sealed record StealthStepEvaluationResult(
    IReadOnlyList<ExtractionAlertStatePush> AlertPushes,
    bool BattleTriggered,
    string? TriggeredSpawnId,
    string? TriggeredEncounterId,
    bool ChannelInterrupted,
    int RespawnedChestsCount,
    int RespawnedPatrolsCount,
    bool IsTimedOut);
#endregion
