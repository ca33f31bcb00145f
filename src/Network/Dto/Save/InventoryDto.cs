/*
 * Carries the inventory slots and, optionally, reward item notices.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.ContentProcess;

namespace Lordemex.SharedLogic.Network.Dto.Save;

[Serializable]
public class InventoryDto
{
    /// <summary>
    /// Left out of the written JSON when null, so a payload without notices has no item_notices
    /// key.
    /// </summary>
    [JsonPropertyName("item_notices")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<RewardItemNotice>? ItemNotices { get; set; }

    [JsonPropertyName("slots")] public List<InventorySlotDto> Slots { get; set; } = new();
}
