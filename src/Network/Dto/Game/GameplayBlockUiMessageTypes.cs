/*
 * Wire message type strings for the gameplay block UI features, all under the gameplay.block_ui
 * prefix. Escort, tower and timed race each follow the same five-message set: a query request and
 * response, an action request and response, and a state push. Wish and rescue dispatch depart from
 * that set, as noted at their entries.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>Canonical wire message types for gameplay UI block entries.</summary>
public static class GameplayBlockUiMessageTypes
{
    /// <summary>
    /// Wish uses a lock request and response and an open push in place of the action pair and the
    /// state push.
    /// </summary>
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
    /// The timed race strings say race rather than timed_race, so the wire value cannot be derived
    /// from the constant name.
    /// </summary>
    public const string TimedRaceQueryRequest = "gameplay.block_ui.race_query_req";
    public const string TimedRaceQueryResponse = "gameplay.block_ui.race_query_resp";
    public const string TimedRaceActionRequest = "gameplay.block_ui.race_action_req";
    public const string TimedRaceActionResponse = "gameplay.block_ui.race_action_resp";
    public const string TimedRaceStatePush = "gameplay.block_ui.race_state_push";
    /// <summary>
    /// One query pair and one state push cover both rescue and dispatch; only their action messages
    /// are separate.
    /// </summary>
    public const string RescueDispatchQueryRequest = "gameplay.block_ui.rescue_dispatch_query_req";
    public const string RescueDispatchQueryResponse = "gameplay.block_ui.rescue_dispatch_query_resp";
    public const string RescueActionRequest = "gameplay.block_ui.rescue_action_req";
    public const string RescueActionResponse = "gameplay.block_ui.rescue_action_resp";
    // Force-move dispatch uses its own request/response and state push wire types.
    public const string DispatchActionRequest = "gameplay.block_ui.dispatch_action_req";
    public const string DispatchActionResponse = "gameplay.block_ui.dispatch_action_resp";
    public const string RescueDispatchStatePush = "gameplay.block_ui.rescue_dispatch_state_push";
}
