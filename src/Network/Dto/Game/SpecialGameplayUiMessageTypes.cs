/*
 * Wire message type strings for special gameplay panels: extraction, co-op raid and world boss, a
 * shared special UI open push, and the director F2 blueprint intents. Each of the three panels has
 * an action request, a state acknowledgement and a state push.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>Special gameplay UI block message kinds for route-backed interactions and push panels.</summary>
public static class SpecialGameplayUiMessageTypes
{
    /// <summary>
    /// Querying and entering share one string ending in query_req, so both go out under the same
    /// message type.
    /// </summary>
    public const string ExtractionQueryOrEnterRequest = "gameplay.extraction.query_req";
    public const string ExtractionActionRequest = "gameplay.extraction.action_req";
    public const string ExtractionHudStateAck = "gameplay.extraction.state_ack";
    public const string ExtractionHudStatePush = "gameplay.extraction.state_push";
    public const string CoopRaidActionRequest = "gameplay.coop_raid.action_req";
    public const string CoopRaidPanelStateAck = "gameplay.coop_raid.state_ack";
    public const string CoopRaidPanelStatePush = "gameplay.coop_raid.state_push";
    public const string WorldBossActionRequest = "gameplay.world_boss.action_req";
    public const string WorldBossPanelStateAck = "gameplay.world_boss.state_ack";
    public const string WorldBossPanelStatePush = "gameplay.world_boss.state_push";
    public const string SpecialUiOpenPush = "gameplay.special_ui.open_push";
    // Director-F2 blueprint intents.
    public const string DirectorF2ListBlueprintsRequest = "director.f2.list_blueprints_req";
    /// <summary>
    /// Blueprint replies end in _ack, like the panel state acknowledgements, rather than in _resp.
    /// </summary>
    public const string DirectorF2ListBlueprintsAck = "director.f2.list_blueprints_ack";
    public const string DirectorF2LaunchBlueprintRequest = "director.f2.launch_blueprint_req";
    public const string DirectorF2LaunchBlueprintAck = "director.f2.launch_blueprint_ack";
}
