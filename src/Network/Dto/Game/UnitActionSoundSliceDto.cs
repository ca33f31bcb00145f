/*
 * Carries a unit number and a model key together with a map from string keys to unsigned hash
 * values, under snake_case JSON property names.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class UnitActionSoundSliceDto
{
    /// <summary>
    /// Left out of the serialized JSON when its value is 0.
    /// </summary>
    [JsonPropertyName("unit_number")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int UnitNumber { get; set; }

    [JsonPropertyName("model_key")]
    public string ModelKey { get; set; } = string.Empty;

    [JsonPropertyName("action_hashes")]
    public Dictionary<string, uint> ActionHashes { get; set; } = new();
}
