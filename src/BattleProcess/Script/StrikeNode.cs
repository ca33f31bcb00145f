/*
 * Describes one strike within an action: its hits and the reaction actions it triggers, which nest
 * back into ActionNode trees. The custom member printer keeps the record's ToString output
 * shallow.
 */
using System.Text;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Script;

public sealed record StrikeNode
{
    [JsonPropertyName("index")]
    public int Index { get; init; }

    [JsonPropertyName("series")]
    public bool Series { get; init; }

    [JsonPropertyName("mode")]
    public required string Mode { get; set; }

    [JsonPropertyName("presentation_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? PresentationId { get; set; }

    [JsonPropertyName("hits")]
    public List<HitNode> Hits { get; init; } = [];

    [JsonPropertyName("reactions")]
    public List<ActionNode> Reactions { get; init; } = [];

    /// <summary>
    /// Replaces the record's generated member printer used by ToString, and returning true tells it
    /// that members were written.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Index = ");
        builder.Append(Index.ToString());
        builder.Append(", Series = ");
        builder.Append(Series.ToString());
        builder.Append(", Mode = ");
        builder.Append(Mode);
        builder.Append(", PresentationId = ");
        builder.Append(PresentationId);
        builder.Append(", Hits = ");
        // Appends the list object's own ToString, so the text shows the list type rather than its
        // hits or nested reactions.
        builder.Append(Hits);
        builder.Append(", Reactions = ");
        builder.Append(Reactions);
        return true;
    }
}
