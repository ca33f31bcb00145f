/*
 * Wire names for extraction, coop raid and world boss panels, with one shared special-UI open push
 * and two Director F2 blueprint messages. State replies come in pairs: the ack answers a request,
 * and the push is sent unprompted. Constants are compiled into callers, so both ends must change
 * together.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public static class SpecialGameplayUiMessageTypes
{
    /// <summary>
    /// The member name says query-or-enter, but the wire string only says query_req.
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

    /// <summary>
    /// This push belongs to no single mode above.
    /// </summary>
    public const string SpecialUiOpenPush = "gameplay.special_ui.open_push";

    // Director F2 世界蓝图对内演示/专项玩法（方案.md 0.13、4.3）
    public const string DirectorF2ListBlueprintsRequest = "director.f2.list_blueprints_req";
    public const string DirectorF2ListBlueprintsAck = "director.f2.list_blueprints_ack";
    public const string DirectorF2LaunchBlueprintRequest = "director.f2.launch_blueprint_req";
    public const string DirectorF2LaunchBlueprintAck = "director.f2.launch_blueprint_ack";
}
