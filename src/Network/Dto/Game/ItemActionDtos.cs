/*
 * Request and response bodies for item actions: discarding, organizing, depositing all, selling a
 * bag, toggling a lock and scoring a tooltip. Each property of the action classes is bound to a
 * snake_case JSON key through JsonPropertyName, while the tooltip pair has no such attributes.
 * Discard, sell-bag and lock requests carry expected uid, item id or count values next to the slot
 * or bag they target.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class ItemDiscardRequestDto
    {
        [JsonPropertyName("slot")]
        public ItemSlotRefDto Slot { get; set; }

        [JsonPropertyName("count")]
        public int Count { get; set; } = -1;

        [JsonPropertyName("expected_uid")]
        public long? ExpectedUid { get; set; }

        [JsonPropertyName("expected_item_id")]
        public int? ExpectedItemId { get; set; }

        [JsonPropertyName("expected_item_count")]
        public int? ExpectedItemCount { get; set; }

        [JsonPropertyName("request_id")]
        public string RequestId { get; set; }
    }

    public sealed class ItemOrganizeRequestDto
    {
        [JsonPropertyName("scope")]
        public string Scope { get; set; } = "storage_page";

        [JsonPropertyName("page_or_bag_index")]
        public int PageOrBagIndex { get; set; }

        [JsonPropertyName("secondary_scope")]
        public string SecondaryScope { get; set; }

        [JsonPropertyName("secondary_page_or_bag_index")]
        public int SecondaryPageOrBagIndex { get; set; }
    }

    public sealed class ItemDepositAllRequestDto
    {
        [JsonPropertyName("bag_index")]
        public int BagIndex { get; set; } = -1;
    }

    public sealed class SellBagExpectedSlotDto
    {
        [JsonPropertyName("slot_index")]
        public int SlotIndex { get; set; } = -1;

        [JsonPropertyName("uid")]
        public long Uid { get; set; }

        [JsonPropertyName("item_id")]
        public int ItemId { get; set; }

        [JsonPropertyName("item_count")]
        public int ItemCount { get; set; }
    }

    public sealed class ItemSellBagRequestDto
    {
        [JsonPropertyName("bag_index")]
        public int BagIndex { get; set; } = -1;

        [JsonPropertyName("request_id")]
        public string RequestId { get; set; }

        [JsonPropertyName("expected_items")]
        public List<SellBagExpectedSlotDto> ExpectedItems { get; set; }
    }

    public sealed class ItemToggleLockRequestDto
    {
        [JsonPropertyName("slot")]
        public ItemSlotRefDto Slot { get; set; } = new();

        [JsonPropertyName("target_locked")]
        public bool? TargetLocked { get; set; }

        [JsonPropertyName("expected_uid")]
        public long? ExpectedUid { get; set; }

        [JsonPropertyName("expected_item_id")]
        public int? ExpectedItemId { get; set; }
    }

    public sealed class ItemTooltipScoreRequestDto
    {
        /// <summary>
        /// Without JsonPropertyName these keys follow the property names as written, subject to any
        /// naming policy in the serializer options.
        /// </summary>
        public long Uid { get; set; }

        public int Page { get; set; }

        public int Slot { get; set; }

        public string Source { get; set; } = "";
    }

    public sealed class ItemTooltipScoreResponseDto
    {
        public bool Success { get; set; }

        public int Score { get; set; }

        public string ScoreColor { get; set; }

        public string Reason { get; set; }
    }
}
