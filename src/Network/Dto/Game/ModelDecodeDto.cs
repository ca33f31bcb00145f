using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// Custom JSON converter for Dictionary&lt;string, TValue&gt; that
    /// preserves the original key string. Used for records keyed by
    /// e.g. "94_121" — without this, a dictionary key naming policy
    /// would rewrite the key on serialize.
    /// </summary>
    public sealed class PreserveKeyDictionaryConverter<TValue>
        : JsonConverter<Dictionary<string, TValue>>
    {
        public override Dictionary<string, TValue> Read(
            ref Utf8JsonReader reader,
            System.Type typeToConvert,
            JsonSerializerOptions options)
        {
            // A JSON null gives a null dictionary instead of an exception.
            if (reader.TokenType == JsonTokenType.Null) return null;
            if (reader.TokenType != JsonTokenType.StartObject)
                throw new JsonException("Expected StartObject for string-keyed dictionary.");

            // Keys compare with Ordinal, so "94_121" and a version with different case are two
            // separate entries.
            var dict = new Dictionary<string, TValue>(System.StringComparer.Ordinal);
            while (reader.Read())
            {
                // Success only returns here; the normal way out is the closing brace of the
                // object.
                if (reader.TokenType == JsonTokenType.EndObject) return dict;
                if (reader.TokenType != JsonTokenType.PropertyName)
                    throw new JsonException("Expected PropertyName in dictionary.");

                // A null key becomes the empty string instead of an error.
                var key = reader.GetString() ?? string.Empty;
                // Moves from the property name onto the value token, which Deserialize expects to
                // be sitting on.
                reader.Read();
                var val = JsonSerializer.Deserialize<TValue>(ref reader, options);
                // A repeated key overwrites the earlier value; the last one wins and nothing is
                // thrown.
                dict[key] = val;
            }
            // Reached only if the input runs out before EndObject.
            throw new JsonException("Unexpected end of JSON while reading dictionary.");
        }

        public override void Write(
            Utf8JsonWriter writer,
            Dictionary<string, TValue> value,
            JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            foreach (var kv in value)
            {
                // The key is written exactly as stored, with no naming policy applied, so it comes
                // back the same after reading.
                writer.WritePropertyName(kv.Key);
                // Values still go through the full options, so their own naming and converters
                // stay in effect.
                JsonSerializer.Serialize(writer, kv.Value, options);
            }
            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// Editor-tunable anchor for a billboard monster.
    /// </summary>
    public sealed class ModelAnchorDto
    {
        /// <summary>
        /// Center and top points are floats; only Height says its unit in this file (game px).
        /// </summary>
        [JsonPropertyName("center_x")] public float CenterX { get; set; }
        [JsonPropertyName("center_y")] public float CenterY { get; set; }
        [JsonPropertyName("top_x")]    public float TopX    { get; set; }
        [JsonPropertyName("top_y")]    public float TopY    { get; set; }
        /// <summary>Distance from ground up to the model's middle (game px).</summary>
        [JsonPropertyName("height")]   public float Height  { get; set; }
        /// <summary>Encounter wander radius (map units).</summary>
        [JsonPropertyName("attack_space")] public int AttackSpace { get; set; }
    }

    /// <summary>
    /// Per-fire animation timing for a single cast frame.
    /// </summary>
    public sealed class ModelFrameTimingDto
    {
        /// <summary>
        /// Timing for one cast frame: Frame picks the frame and WaitTime is how long to hold it.
        /// Units are not set here.
        /// </summary>
        [JsonPropertyName("frame")]      public int Frame    { get; set; }
        [JsonPropertyName("wait_time")]  public int WaitTime { get; set; }
        [JsonPropertyName("attributes")] public int Attributes { get; set; }
        [JsonPropertyName("reserved")]   public int Reserved   { get; set; }
    }
}
