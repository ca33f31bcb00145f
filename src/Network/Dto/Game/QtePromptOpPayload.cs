/*
 * Immutable record that System.Text.Json maps to snake_case keys.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>QTE 提示操作载荷（kind=qte_prompt）。</summary>
public sealed record QtePromptOpPayload
{
    [JsonPropertyName("prompt_id")]
    public string PromptId { get; init; } = string.Empty;

    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    [JsonPropertyName("prompt_text")]
    public string PromptText { get; init; } = string.Empty;

    [JsonPropertyName("key_hint")]
    public string KeyHint { get; init; } = string.Empty;

    /// <summary>
    /// When the key is missing on read, or the property is left unset on construction, the window
    /// is 60 ticks rather than 0.
    /// </summary>
    [JsonPropertyName("window_ticks")]
    public int WindowTicks { get; init; } = 60;

    [JsonPropertyName("cancel")]
    public bool Cancel { get; init; }

    /// <summary>
    /// Omitted from output when null, so only explicitly styled prompts carry a style key.
    /// </summary>
    [JsonPropertyName("style")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Style { get; init; }
}
