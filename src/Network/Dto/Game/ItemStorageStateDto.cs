/*
 * Describes a player's storage and bag: their slot lists, the used counts, and sizes that default
 * to 20 pages of 100 storage slots and 10 bags of 20 slots. ItemMoveRequestDto names a source slot
 * and a target slot with ItemSlotRefDto, whose fields pass through unread.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class ItemStorageStateDto
{
    [JsonPropertyName("storage_slots")]
    public List<StorageSlotDto> StorageSlots { get; set; } = new();

    [JsonPropertyName("bag_slots")]
    public List<InventorySlotDto> BagSlots { get; set; } = new();

    [JsonPropertyName("storage_page_count")]
    public int StoragePageCount { get; set; } = 20;

    [JsonPropertyName("storage_page_size")]
    public int StoragePageSize { get; set; } = 100;

    [JsonPropertyName("storage_used")]
    public int StorageUsed { get; set; }

    [JsonPropertyName("bag_count")]
    public int BagCount { get; set; } = 10;

    [JsonPropertyName("bag_size")]
    public int BagSize { get; set; } = 20;

    [JsonPropertyName("bag_used")]
    public int BagUsed { get; set; }
}

/// <summary>
/// Has no fields and serializes to an empty object.
/// </summary>
public sealed class ItemStorageQueryRequestDto
{
}

public sealed class ItemMoveRequestDto
{
    [JsonPropertyName("from")]
    public ItemSlotRefDto From { get; set; } = new();

    [JsonPropertyName("to")]
    public ItemSlotRefDto To { get; set; } = new();

    /// <summary>
    /// Stays at -1 when the request omits count.
    /// </summary>
    [JsonPropertyName("count")]
    public int Count { get; set; } = -1;
}
