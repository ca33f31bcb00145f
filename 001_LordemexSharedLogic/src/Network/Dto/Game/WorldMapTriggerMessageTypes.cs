/*
 * World-map hotspot message names. They are flat snake_case strings with no dotted prefix, unlike
 * the gameplay block-UI names. The set covers sync, full query, proximity probe and hotspot
 * interaction.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public static class WorldMapTriggerMessageTypes
{
    /// <summary>大地图热点服务端推送（与方案.md 阶段 C 联调约定一致）。</summary>
    public const string SyncPush = "world_map_triggers_sync_push";

    /// <summary>C2：全量列表请求（无体时返回当前账号 activeSceneId 下热点）。</summary>
    public const string QueryRequest = "world_map_triggers_query_req";

    /// <summary>C2：全量列表应答（与 Sync Body 同构）。</summary>
    public const string QueryResponse = "world_map_triggers_query_resp";

    /// <summary>C3：客户端上报最近热点探测（与方案.md 0.5 请求–响应）。</summary>
    public const string ProximityProbeRequest = "world_map_proximity_probe_req";

    /// <summary>C3：服务端返回最近热点或空。</summary>
    public const string ProximityProbeResponse = "world_map_proximity_probe_resp";

    /// <summary>P02：玩家在当前场景按 F 触发热点交互（后端校验距离后执行服务端副作用）。</summary>
    public const string HotspotInteractRequest = "world_map_hotspot_interact_req";

    /// <summary>
    /// Reply to HotspotInteractRequest, completing that request–response pair.
    /// </summary>
    public const string HotspotInteractResponse = "world_map_hotspot_interact_resp";
}
