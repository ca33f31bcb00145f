/*
 * Synthesis request with two bag positions, page1/slot1 and page2/slot2, serialized under exactly
 * those JSON names.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>宝石合成</summary>
public sealed class GemSynthesizeRequestDto
{
    [JsonPropertyName("page1")]
    public int Page1 { get; set; }

    [JsonPropertyName("slot1")]
    public int Slot1 { get; set; }

    [JsonPropertyName("page2")]
    public int Page2 { get; set; }

    [JsonPropertyName("slot2")]
    public int Slot2 { get; set; }
}
