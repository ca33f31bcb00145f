/*
 * Carries a versioned list of storage slots; the slot list defaults to empty rather than null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

[System.Serializable]
public class StorageDto
{
    [JsonPropertyName("snapshot_version")]
    public long SnapshotVersion { get; set; }

    [JsonPropertyName("slots")]
    public List<StorageSlotDto> Slots { get; set; } = new();
}
