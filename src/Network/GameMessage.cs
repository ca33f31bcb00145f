/*
 * Envelope for one network message: a type string, a sequence number, an optional timestamp, and a
 * payload kept as raw JSON. NetworkSerializer.DeserializePayload later turns that payload into a
 * typed value.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network;

/// <summary>
/// 网络消息封装
/// </summary>
public class GameMessage
{
    [JsonPropertyName("type")]
    public string Type { get; set; } = "";

    [JsonPropertyName("seq")]
    public long Seq { get; set; }

    [JsonPropertyName("ts")]
    public long? Ts { get; set; }

    [JsonPropertyName("payload")]
    public JsonElement? Payload { get; set; }
}
