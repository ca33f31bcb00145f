/*
 * Defines the JSON envelope for one turn of battle events: the event list plus stream metadata.
 * The metadata may carry action and effect-batch declarations, and each declaration covers a
 * half-open range of event ids and can point to a parent and a cause. BattleEventStream serializes
 * itself with cached static options in compact or indented form, and it deserializes with the
 * compact set.
 */
using System.Text.Json.Serialization;
using System.Text;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Unicode;

namespace Lordemex.SharedLogic.BattleProcess.Stream;

public sealed record BattleActionDeclaration
{
    [JsonPropertyName("first_event_id")]
    public required int FirstEventId { get; init; }

    /// <summary>
    /// This is an exclusive bound, so an action covering events 5, 6 and 7 has FirstEventId 5 and
    /// EndEventIdExclusive 8. Unlike the init-only members it has a setter, so it can be filled in
    /// after the record is created.
    /// </summary>
    [JsonPropertyName("end_event_id_exclusive")]
    public int EndEventIdExclusive { get; set; }

    [JsonPropertyName("id")]
    public required int Id { get; init; }

    [JsonPropertyName("actor_id")]
    public required string ActorId { get; init; } = "";

    [JsonPropertyName("command_id")]
    public required string CommandId { get; init; } = "";

    [JsonPropertyName("parent")]
    public BattleResultReference? Parent { get; init; }

    [JsonPropertyName("cause")]
    public BattleResultReference? Cause { get; init; }
}

public sealed record BattleEffectBatchDeclaration
{
    [JsonPropertyName("first_event_id")]
    public required int FirstEventId { get; init; }

    [JsonPropertyName("end_event_id_exclusive")]
    public int EndEventIdExclusive { get; set; }

    [JsonPropertyName("id")]
    public required int Id { get; init; }

    /// <summary>
    /// Nullable, so a batch may stand on its own without belonging to an action.
    /// </summary>
    [JsonPropertyName("action_id")]
    public int? ActionId { get; init; }

    [JsonPropertyName("parent")]
    public BattleResultReference? Parent { get; init; }

    [JsonPropertyName("cause")]
    public BattleResultReference? Cause { get; init; }

    [JsonPropertyName("source_kind")]
    public required string SourceKind { get; init; } = "";

    [JsonPropertyName("source_id")]
    public required string SourceId { get; init; } = "";

    [JsonPropertyName("stage")]
    public required string Stage { get; init; } = "";
}

public class BattleEventStream
{
    [JsonPropertyName("schema_version")]
    public string SchemaVersion { get; set; } = "1.0";

    [JsonPropertyName("battle_id")]
    public string BattleId { get; set; } = string.Empty;

    [JsonPropertyName("round")]
    public int Round { get; set; }

    [JsonPropertyName("turn_actor_id")]
    public string TurnActorId { get; set; }

    [JsonPropertyName("events")]
    public List<BattleEvent> Events { get; set; } = new();

    [JsonPropertyName("stream_meta")]
    public StreamMeta StreamMeta { get; set; } = new();

    [JsonIgnore]
    private static readonly JsonSerializerOptions _serializerOpts = new()
    {
        Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
        WriteIndented = false,
    };

    [JsonIgnore]
    private static readonly JsonSerializerOptions _serializerOptsIndent = new()
    {
        Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
        WriteIndented = true,
    };

    public string Serialize(bool indented = false)
    {
        return JsonSerializer.Serialize(this, indented ? _serializerOptsIndent : _serializerOpts);
    }

    public static BattleEventStream Deserialize(string json)
    {
        // Reads with the compact options; indentation does not affect parsing, so either form
        // produced by Serialize can be read back.
        return JsonSerializer.Deserialize<BattleEventStream>(json, _serializerOpts);
    }
}

public class StreamMeta
{
    [JsonPropertyName("generated_at")]
    public string GeneratedAt { get; set; } = string.Empty;

    [JsonPropertyName("server_version")]
    public string ServerVersion { get; set; } = "phase-1.1";

    /// <summary>
    /// Each of these four result fields is left out of the output when null, so a stream without
    /// result context carries none of their keys.
    /// </summary>
    [JsonPropertyName("result_context_version")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? ResultContextVersion { get; set; }

    [JsonPropertyName("result_stream_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? ResultStreamId { get; set; }

    [JsonPropertyName("result_actions")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<BattleActionDeclaration>? ResultActions { get; set; }

    [JsonPropertyName("result_batches")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<BattleEffectBatchDeclaration>? ResultBatches { get; set; }

    [JsonPropertyName("stack_depth_max")]
    public int StackDepthMax { get; set; }

    [JsonPropertyName("total_events")]
    public int TotalEvents { get; set; }

    [JsonPropertyName("reaction_chains")]
    public int ReactionChains { get; set; }

    [JsonPropertyName("estimated_duration_sec")]
    public double EstimatedDurationSec { get; set; }

    [JsonPropertyName("note")]
    public string Note { get; set; }
}
