/*
 * Plain data shapes exchanged over the network for mount actions, catalog and minimap queries,
 * runtime data file fetches, panel opening and overworld status pushes. They hold no logic;
 * System.Text.Json maps each property that has a JsonPropertyName attribute to that exact key, and
 * classes without attributes rely on whatever serializer options the caller uses. Initializers
 * give collections and some strings a non-null starting value, so a payload that omits them still
 * deserializes to an empty list, dictionary or string rather than null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class UnequipMountOrnamentRequestDto
    {
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        [JsonPropertyName("mount_id")] public long MountId { get; set; }
    }

    // ── 坐骑升级 ──

    public sealed class UpgradeMountOrnamentRequestDto
    {
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        [JsonPropertyName("mount_id")] public long MountId { get; set; }
        /// <summary>
        /// A free string rather than an enum, so nothing in this type limits which stat names can
        /// be sent.
        /// </summary>
        [JsonPropertyName("target_stat_type")] public string TargetStatType { get; set; }
    }

    // ── 坐骑染色 ──
    // is_ornament_dye=true 时染饰品，false 时染坐骑。

    public sealed class DyeMountRequestDto
    {
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        [JsonPropertyName("mount_id")] public long MountId { get; set; }
        [JsonPropertyName("is_ornament_dye")] public bool IsOrnamentDye { get; set; }
        /// <summary>
        /// Defaults to an empty JSON object rather than null, so a request built without dye data
        /// still carries valid JSON text; the dye data is JSON nested inside a string, not a typed
        /// object.
        /// </summary>
        [JsonPropertyName("dye_json")] public string DyeJson { get; set; } = "{}";
    }

    // ── 设为战骑 ──
    public sealed class SetMountWarRideRequestDto
    {
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        [JsonPropertyName("mount_id")] public long MountId { get; set; }
        [JsonPropertyName("is_battle_war_ride")] public bool IsBattleWarRide { get; set; }
    }

    // ── 释放坐骑 ──
    public sealed class ReleaseMountRequestDto
    {
        [JsonPropertyName("character_id")] public long CharacterId { get; set; }
        [JsonPropertyName("mount_id")] public long MountId { get; set; }
    }

    public sealed class NpcCatalogRequestDto
    {
        /// <summary>
        /// No initializer, so a request that never sets it sends null under the default serializer
        /// options.
        /// </summary>
        [JsonPropertyName("client_hash")] public string ClientHash { get; set; }
    }

    /// <summary>
    /// Unlike the mount requests, these minimap classes carry no JsonPropertyName, so their wire
    /// keys follow the serializer's naming policy.
    /// </summary>
    public sealed class OfficialMinimapViewRequestDto
    {
        public int MapId { get; set; }
        /// <summary>
        /// Starts at 1 rather than 0, so a request that leaves it unset still carries a non-zero
        /// mask.
        /// </summary>
        public int LayerMask { get; set; } = 1;
        public bool ShowAllNpc { get; set; }
    }

    public sealed class OfficialMinimapMarkerDto
    {
        public int SourceIndex { get; set; }
        public int Category { get; set; }
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public bool IsIndoor { get; set; }
        /// <summary>
        /// Each marker holds two coordinate pairs side by side, so a reader can use either one
        /// without converting between them.
        /// </summary>
        public double OfficialX { get; set; }
        public double OfficialY { get; set; }
        public double DisplayX { get; set; }
        public double DisplayY { get; set; }
        public int TaskLevel { get; set; }
        public int TaskFlag { get; set; }
        public bool IsTaskTarget { get; set; }
        public int NpcId { get; set; }
        public string SpawnId { get; set; }

        /// <summary>
        /// Nothing in this type links the Target fields below to this flag, so the sender decides
        /// when they are filled and readers must check the flag themselves.
        /// </summary>
        public bool IsChildSceneEntrance { get; set; }
        public int TargetSceneId { get; set; }
        public double TargetOfficialX { get; set; }
        public double TargetOfficialY { get; set; }
        public int TargetMapHeight { get; set; }
    }

    public sealed class OfficialMinimapViewResponseDto
    {
        public bool Success { get; set; }
        public int MapId { get; set; }
        public int LayerMask { get; set; }
        public OfficialMinimapAssetViewDto MinimapAsset { get; set; }
        /// <summary>
        /// Starts as an empty list, so a response without markers can be iterated without a null
        /// check.
        /// </summary>
        public List<OfficialMinimapMarkerDto> Markers { get; set; } = new();
        public string Reason { get; set; } = "";
    }

    /// <summary>
    /// Has no fields, so it serializes to an empty JSON object.
    /// </summary>
    public sealed class OfficialRuntimeDataManifestRequestDto
    {
    }

    public sealed class OfficialRuntimeDataManifestResponseDto
    {
        [System.Text.Json.Serialization.JsonPropertyName("files")]
        public System.Collections.Generic.Dictionary<string, string> Files { get; set; } = new();
    }

    public sealed class OfficialRuntimeDataFileRequestDto
    {
        [System.Text.Json.Serialization.JsonPropertyName("relPath")]
        public string RelPath { get; set; } = "";
    }

    public sealed class OfficialRuntimeDataFileResponseDto
    {
        [System.Text.Json.Serialization.JsonPropertyName("found")]
        public bool Found { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("relPath")]
        public string RelPath { get; set; } = "";

        [System.Text.Json.Serialization.JsonPropertyName("contentBase64")]
        public string ContentBase64 { get; set; }

        /// <summary>
        /// Travels with the payload, so a reader must check it before treating the Base64-decoded
        /// bytes as the file itself.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("gzipCompressed")]
        public bool GzipCompressed { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("sha256")]
        public string Sha256 { get; set; } = "";

        [System.Text.Json.Serialization.JsonPropertyName("reason")]
        public string Reason { get; set; }
    }

    [System.Serializable]
    public sealed class OpenPanelDto
    {
        [System.Text.Json.Serialization.JsonPropertyName("window_id")]
        public int WindowId { get; set; }
    }

    public sealed class OverworldStatusEntryDto
    {
        public int StatusId { get; set; }
        public int RemainingSec { get; set; }
        /// <summary>
        /// Defaults to 1, so an entry that omits the count still stands for one stack.
        /// </summary>
        public int Stacks { get; set; } = 1;
    }

    public sealed class OverworldStatusPushDto
    {
        /// <summary>
        /// Starts empty, so a push carrying only a Toast still has a usable list.
        /// </summary>
        public List<OverworldStatusEntryDto> Statuses { get; set; } = new List<OverworldStatusEntryDto>();
        public string Toast { get; set; }
    }
}
