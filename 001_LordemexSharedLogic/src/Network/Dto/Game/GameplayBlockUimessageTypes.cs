/*
 * Wire names for the block-UI gameplay messages, grouped by mode. Each mode has a query request
 * and response, a state-changing request and response, and a server push. Wish uses a lock pair
 * and an open push instead of an action pair and state push. Rescue and dispatch share one query
 * and one state push. Because these are const strings, the compiler copies them into any code that
 * uses them, so changing one means rebuilding both sides.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public static class GameplayBlockUiMessageTypes
{
    public const string WishQueryRequest = "gameplay.block_ui.wish_query_req";
    public const string WishQueryResponse = "gameplay.block_ui.wish_query_resp";
    public const string WishLockRequest = "gameplay.block_ui.wish_lock_req";
    public const string WishLockResponse = "gameplay.block_ui.wish_lock_resp";
    public const string WishOpenPush = "gameplay.block_ui.wish_open_push";

    public const string EscortQueryRequest = "gameplay.block_ui.escort_query_req";
    public const string EscortQueryResponse = "gameplay.block_ui.escort_query_resp";
    public const string EscortActionRequest = "gameplay.block_ui.escort_action_req";
    public const string EscortActionResponse = "gameplay.block_ui.escort_action_resp";
    public const string EscortStatePush = "gameplay.block_ui.escort_state_push";

    public const string TowerQueryRequest = "gameplay.block_ui.tower_query_req";
    public const string TowerQueryResponse = "gameplay.block_ui.tower_query_resp";
    public const string TowerActionRequest = "gameplay.block_ui.tower_action_req";
    public const string TowerActionResponse = "gameplay.block_ui.tower_action_resp";
    public const string TowerStatePush = "gameplay.block_ui.tower_state_push";

    /// <summary>
    /// The member names say TimedRace but the wire strings say race, so search by the string when
    /// tracing traffic.
    /// </summary>
    public const string TimedRaceQueryRequest = "gameplay.block_ui.race_query_req";
    public const string TimedRaceQueryResponse = "gameplay.block_ui.race_query_resp";
    public const string TimedRaceActionRequest = "gameplay.block_ui.race_action_req";
    public const string TimedRaceActionResponse = "gameplay.block_ui.race_action_resp";
    public const string TimedRaceStatePush = "gameplay.block_ui.race_state_push";

    public const string RescueDispatchQueryRequest = "gameplay.block_ui.rescue_dispatch_query_req";
    public const string RescueDispatchQueryResponse = "gameplay.block_ui.rescue_dispatch_query_resp";
    /// <summary>
    /// Rescue and dispatch each have their own action request and response, but one shared query
    /// and push serve both.
    /// </summary>
    public const string RescueActionRequest = "gameplay.block_ui.rescue_action_req";
    public const string RescueActionResponse = "gameplay.block_ui.rescue_action_resp";
    public const string DispatchActionRequest = "gameplay.block_ui.dispatch_action_req";
    public const string DispatchActionResponse = "gameplay.block_ui.dispatch_action_resp";
    public const string RescueDispatchStatePush = "gameplay.block_ui.rescue_dispatch_state_push";
}
