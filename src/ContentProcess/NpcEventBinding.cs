/*
 * Deserialization shape for a world.npc_event_binding payload, tying an event reference to one
 * scene NPC with an order, an interaction distance and a distance metric. A missing JsonRequired
 * property throws on deserialization, and unknown properties land in Extra instead of failing.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>world.npc_event_binding：把Key事件语义登记到具体场景NPC内容以用于冲突校验。</summary>
public sealed class NpcEventBinding
{
    [JsonPropertyName("op")]
    public string Operation { get; set; } = "";
    [JsonPropertyName("event_ref"), JsonRequired]
    public string EventRef { get; set; } = "";
    [JsonPropertyName("scene_id"), JsonRequired]
    public int SceneId { get; set; }
    [JsonPropertyName("npc_id"), JsonRequired]
    public int NpcId { get; set; }
    [JsonPropertyName("order"), JsonRequired]
    public int Order { get; set; }
    [JsonPropertyName("interaction_distance_world"), JsonRequired]
    public double InteractionDistanceWorld { get; set; }
    [JsonPropertyName("distance_metric"), JsonRequired]
    public string DistanceMetric { get; set; } = "";
    [JsonPropertyName("expected_model")]
    public string? ExpectedModel { get; set; }
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }
}
