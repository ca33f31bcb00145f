/*
 * Wraps storage as a list of slots, empty rather than null by default.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

[Serializable]
public class StorageDto
{
    [JsonPropertyName("slots")] public List<StorageSlotDto> Slots { get; set; } = new();
}
