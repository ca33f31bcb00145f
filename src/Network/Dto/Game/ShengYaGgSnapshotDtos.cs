/*
 * Holds the payloads for a map's trigger list and its hotspots: one to push or sync the list, one
 * to query it, and two to probe or interact at a world position. Each payload identifies the map
 * by map id. The push carries the whole authoritative list in one message. The probe and interact
 * requests share the same float coordinates. They differ in whether the trigger id may be absent.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>世界热区与触发清单边端同步（<c>WORLD_MAP_TRIGGERS_SYNC_PULL</c> / <c>PUSH</c>）。</summary>
public sealed class WorldMapTriggersSyncPushDto
{
    /// <summary>与边端 <c>MAP_ID</c> 一致的逻辑地图编号。</summary>
    [JsonPropertyName("map_id")]
    public int MapId { get; set; }

    /// <summary>权威清单内容（与守望 <c>triggers</c> 数组元素一致）。</summary>
    [JsonPropertyName("triggers")]
    public List<WorldMapTriggerClientDto> Triggers { get; set; } = new();
}

/// <summary>查询接近触发器请求。</summary>
public sealed class WorldMapTriggersQueryRequestDto
{
    /// <summary>逻辑地图编号。</summary>
    [JsonPropertyName("map_id")]
    public int MapId { get; set; }
}

/// <summary>接近热区探测请求。</summary>
public sealed class WorldMapProximityProbeRequestDto
{
    [JsonPropertyName("map_id")]
    public int MapId { get; set; }

    /// <summary>
    /// Single precision here, unlike the double coordinates used by the world point and pose
    /// records.
    /// </summary>
    [JsonPropertyName("world_x")]
    public float WorldX { get; set; }

    [JsonPropertyName("world_y")]
    public float WorldY { get; set; }

    /// <summary>主控传入 <c>nearest_trigger_id</c>，客户端用于选具体热区。</summary>
    [JsonPropertyName("trigger_id")]
    public string? TriggerId { get; set; }
}

/// <summary>热区立即交互请求。</summary>
public sealed class WorldMapHotspotInteractRequestDto
{
    [JsonPropertyName("map_id")]
    public int MapId { get; set; }

    [JsonPropertyName("world_x")]
    public float WorldX { get; set; }

    [JsonPropertyName("world_y")]
    public float WorldY { get; set; }

    /// <summary>
    /// Starts as an empty string, so it is never null unless assigned, whereas the probe request's
    /// trigger id may be null.
    /// </summary>
    [JsonPropertyName("trigger_id")]
    public string TriggerId { get; set; } = string.Empty;
}
