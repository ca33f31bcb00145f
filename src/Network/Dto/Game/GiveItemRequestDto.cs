using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// 给予道具的数据契约：
    /// 发起方传入目标对象（玩家/NPC）与多槽道具清单，服务端校验并扣物转交。
    /// </summary>
    public sealed class GiveItemRequestDto
    {
        /// <summary>player 或 npc</summary>
        [JsonPropertyName("target_type")]
        public string TargetType { get; set; } = "npc";

        /// <summary>玩家为 CharacterId 字符串；NPC 为其标识。</summary>
        [JsonPropertyName("target_id")]
        public string TargetId { get; set; } = string.Empty;

        /// <summary>目标名称，仅作校验辅助。</summary>
        [JsonPropertyName("target_name")]
        public string TargetName { get; set; } = string.Empty;

        /// <summary>给予的银两；纯道具场景为 0。</summary>
        [JsonPropertyName("silver_amount")]
        public long SilverAmount { get; set; }

        /// <summary>给予的宠物 id。</summary>
        [JsonPropertyName("pet_id")]
        public long? PetId { get; set; }

        /// <summary>随机奖励的二次选择。</summary>
        [JsonPropertyName("reward_choice_id")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? RewardChoiceId { get; set; }

        /// <summary>道具槽清单。</summary>
        [JsonPropertyName("items")]
        public List<GiveItemSlotSelectionDto> Items { get; set; } = new();
    }
}
