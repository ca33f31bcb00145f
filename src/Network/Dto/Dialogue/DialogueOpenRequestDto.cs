/*
 * Defines the request body for opening an NPC dialogue, sending the scene and NPC numbers and an
 * optional scene instance.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Dialogue
{
    using System;
    /// <summary>
    /// Serializable marks the class for runtime serialization, and the JSON field names come from
    /// the attributes on each property.
    /// </summary>
    [Serializable]
    public class DialogueOpenRequestDto
    {
        /// <summary>
        /// 场景编号
        /// </summary>
        [JsonPropertyName("scene_id")]
        public int SceneId { get; set; }
        /// <summary>
        /// Npc编号
        /// </summary>
        [JsonPropertyName("npc_id")]
        public int NpcId { get; set; }
        /// <summary>
        /// 场景实例号（可选；多分线时传对话发起者 current_instance）
        /// </summary>
        [JsonPropertyName("instance")]
        public long? Instance { get; set; }
    }
}
