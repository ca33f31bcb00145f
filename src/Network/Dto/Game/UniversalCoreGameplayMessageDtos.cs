/*
 * Collects request and response shapes for mount actions, NPC catalog and minimap queries, runtime
 * data file transfer, panel opening, overworld status pushes and starting a party battle. Each
 * mount request pairs a character id with a mount id. The runtime data types cover a manifest
 * holding a string-to-string file map and a single-file request by relative path, answered with
 * base64 content, a gzip flag and a SHA-256 string. Naming is mixed: some classes set explicit
 * snake_case or camelCase JSON names, while others have none and rely on the serializer's
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class UnequipMountOrnamentRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }
}

public sealed class UpgradeMountOrnamentRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    /// <summary>
    /// Nullable, so an upgrade request may leave the target stat unspecified.
    /// </summary>
    [JsonPropertyName("target_stat_type")]
    public string? TargetStatType { get; set; }
}

public sealed class DyeMountRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    [JsonPropertyName("is_ornament_dye")]
    public bool IsOrnamentDye { get; set; }

    /// <summary>
    /// Dye settings travel as raw JSON text and default to an empty JSON object. IsOrnamentDye is
    /// sent alongside as a separate flag.
    /// </summary>
    [JsonPropertyName("dye_json")]
    public string DyeJson { get; set; } = "{}";
}

public sealed class SetMountWarRideRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    [JsonPropertyName("is_battle_war_ride")]
    public bool IsBattleWarRide { get; set; }
}

public sealed class ReleaseMountRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }
}

public sealed class NpcCatalogRequestDto
{
    /// <summary>
    /// Nullable, so a request may omit the client hash entirely.
    /// </summary>
    [JsonPropertyName("client_hash")]
    public string? ClientHash { get; set; }
}

public sealed class OfficialMinimapViewRequestDto
{
    public int MapId { get; set; }
    public bool ShowAllNpc { get; set; }
    /// <summary>
    /// Defaults to 1, so a request that sets only MapId still sends a nonzero mask.
    /// </summary>
    public int LayerMask { get; set; } = 1;
}

public sealed class OfficialMinimapMarkerDto
{
    public int SourceIndex { get; set; }
    public int Category { get; set; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public bool IsIndoor { get; set; }
    /// <summary>
    /// Each marker carries both official and display coordinates as doubles, plus separate target
    /// coordinates and map height for entrances.
    /// </summary>
    public double OfficialX { get; set; }
    public double OfficialY { get; set; }
    public double DisplayX { get; set; }
    public double DisplayY { get; set; }
    public int TaskLevel { get; set; }
    public int TaskFlag { get; set; }
    public bool IsTaskTarget { get; set; }
    public int NpcId { get; set; }
    public string? SpawnId { get; set; }
    public bool IsChildSceneEntrance { get; set; }
    public int TargetSceneId { get; set; }
    public double TargetOfficialX { get; set; }
    public double TargetOfficialY { get; set; }
    public int TargetMapHeight { get; set; }
}

public sealed class OfficialMinimapViewResponseDto
{
    public bool Success { get; set; }
    public string Reason { get; set; } = "";
    public int MapId { get; set; }
    public int LayerMask { get; set; }
    public OfficialMinimapAssetViewDto? MinimapAsset { get; set; }
    public List<OfficialMinimapMarkerDto> Markers { get; set; } = new();
}

/// <summary>
/// Has no members, so it serializes as an empty JSON object.
/// </summary>
public sealed class OfficialRuntimeDataManifestRequestDto
{
}

public sealed class OfficialRuntimeDataManifestResponseDto
{
    [JsonPropertyName("files")]
    public Dictionary<string, string> Files { get; set; } = new();
}

public sealed class OfficialRuntimeDataFileRequestDto
{
    [JsonPropertyName("relPath")]
    public string RelPath { get; set; } = "";
}

public sealed class OfficialRuntimeDataFileResponseDto
{
    [JsonPropertyName("found")]
    public bool Found { get; set; }

    [JsonPropertyName("relPath")]
    public string RelPath { get; set; } = "";

    /// <summary>
    /// Nullable, unlike RelPath and Sha256, which default to empty strings.
    /// </summary>
    [JsonPropertyName("contentBase64")]
    public string? ContentBase64 { get; set; }

    [JsonPropertyName("gzipCompressed")]
    public bool GzipCompressed { get; set; }

    [JsonPropertyName("sha256")]
    public string Sha256 { get; set; } = "";

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }
}

/// <summary>
/// Carries the Serializable attribute, unlike the other DTOs here. Its JSON name still comes from
/// JsonPropertyName.
/// </summary>
[Serializable]
public sealed class OpenPanelDto
{
    [JsonPropertyName("window_id")]
    public int WindowId { get; set; }
}

public sealed class OverworldStatusEntryDto
{
    public int StatusId { get; set; }
    public int RemainingSec { get; set; }
    /// <summary>
    /// Defaults to 1 when the payload omits Stacks, while RemainingSec defaults to 0.
    /// </summary>
    public int Stacks { get; set; } = 1;
}

public sealed class OverworldStatusPushDto
{
    public List<OverworldStatusEntryDto> Statuses { get; set; } = new();
    /// <summary>
    /// Nullable, so a push may carry statuses without any toast text.
    /// </summary>
    public string? Toast { get; set; }
}

public sealed class StartPartyBattleRequestDto
{
    /// <summary>
    /// Only a map id is sent. Unlike the mount requests, this request has no character id field.
    /// </summary>
    public int MapId { get; set; }
}
