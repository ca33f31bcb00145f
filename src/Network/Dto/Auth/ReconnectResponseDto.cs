/*
 * Reply to a reconnect attempt: success and account id, whether a battle is in progress with its
 * room id and start data, and the runtime query limits and world pose.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Auth
{
    using Game;

    [Serializable]
    public class ReconnectResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        [JsonPropertyName("account_id")]
        public long AccountId { get; set; }

        [JsonPropertyName("in_battle")]
        public bool InBattle { get; set; }

        /// <summary>
        /// Nullable, like Battle. Nothing in this type keeps either of them consistent with
        /// InBattle.
        /// </summary>
        [JsonPropertyName("battle_room_id")]
        public long? BattleRoomId { get; set; }
        
        [JsonPropertyName("battle")]
        public BattleSessionStartResponseDto? Battle { get; set; }

        [JsonPropertyName("runtime_query_limits")]
        public RuntimeQueryLimitsDto? RuntimeQueryLimits { get; set; }

        [JsonPropertyName("world_pose")]
        public WorldPoseDto? WorldPose { get; set; }
    }
}
