/*
 * Holds a capture attempt's outcome as an immutable record written to JSON with lowercase keys.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Script;

/// <summary>
/// Probability and Reason default to null and are then left out of the JSON, so a bare failure
/// serializes with only success.
/// </summary>
public sealed record CaptureResult(
    [property: JsonPropertyName("success")] bool Success,
    [property: JsonPropertyName("probability"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    int? Probability = null,
    [property: JsonPropertyName("reason"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    string? Reason = null);
