/*
 * Immutable JSON record for one action's timeline with snake_case keys; by default it uses schema
 * "timeline/1", 60 ticks, and an empty op list.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed record ActionTimeline
{
    [JsonPropertyName("schema")]
    public string Schema { get; init; } = "timeline/1";

    [JsonPropertyName("tick_rate")]
    public int TickRate { get; init; } = 60;

    [JsonPropertyName("action_seq")]
    public long ActionSeq { get; init; }

    [JsonPropertyName("duration")]
    public int Duration { get; init; }

    [JsonPropertyName("ops")]
    public List<TimelineOp> Ops { get; init; } = new();
}
