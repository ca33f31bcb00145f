/*
 * Requests that grant a raw item by id to a target account, and that ask for grantable item ids
 * with an empty body.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class GrantRawItemRequestDto
    {
        [JsonPropertyName("target_account_id")]
        public long TargetAccountId { get; set; }

        [JsonPropertyName("item_id")]
        public int ItemId { get; set; }

        /// <summary>
        /// Defaults to 1 when omitted; InstanceJson is an optional JSON string and may be null.
        /// </summary>
        [JsonPropertyName("count")]
        public int Count { get; set; } = 1;

        [JsonPropertyName("instance_json")]
        public string? InstanceJson { get; set; }
    }

    public sealed class GrantableItemIdsRequestDto
    {
    }
}
