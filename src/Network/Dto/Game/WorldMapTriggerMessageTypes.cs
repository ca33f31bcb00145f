/*
 * Wire message type strings for world map triggers: a sync push plus request and response pairs
 * for querying triggers, probing proximity and interacting with hotspots. Unlike the other message
 * sets, these strings carry no dotted prefix.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public static class WorldMapTriggerMessageTypes
{
    public const string SyncPush = "world_map_triggers_sync_push";
    public const string QueryRequest = "world_map_triggers_query_req";
    public const string QueryResponse = "world_map_triggers_query_resp";
    public const string ProximityProbeRequest = "world_map_proximity_probe_req";
    public const string ProximityProbeResponse = "world_map_proximity_probe_resp";
    public const string HotspotInteractRequest = "world_map_hotspot_interact_req";
    public const string HotspotInteractResponse = "world_map_hotspot_interact_resp";
}
