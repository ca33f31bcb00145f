/*
 * Holds one NPC dialogue fragment as read from JSON, mapping snake_case keys onto properties, with
 * no behaviour of its own. A missing key leaves identifiers as empty strings and optional text
 * keys, lists and the flag map as null.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.QuestProcess.Data;

// ============================================================
// Quest NPC Dialogue — NPC 对话片段
// ============================================================

public sealed class QuestNpcDialogueFragment
{
    [JsonPropertyName("fragment_id")]
    public string FragmentId { get; set; } = string.Empty;

    [JsonPropertyName("npc_key")]
    public string NpcKey { get; set; } = string.Empty;

    [JsonPropertyName("role")]
    public string Role { get; set; } = string.Empty;

    /// <summary>
    /// Nullable, so an absent stage stays null instead of reading as stage 0.
    /// </summary>
    [JsonPropertyName("stage_id")]
    public int? StageId { get; set; }

    [JsonPropertyName("menu_text_key")]
    public string? MenuTextKey { get; set; }

    [JsonPropertyName("prompt_text_key")]
    public string? PromptTextKey { get; set; }

    [JsonPropertyName("text_key")]
    public string? TextKey { get; set; }

    [JsonPropertyName("accepted_text_key")]
    public string? AcceptedTextKey { get; set; }

    [JsonPropertyName("decline_text_key")]
    public string? DeclineTextKey { get; set; }

    [JsonPropertyName("submit_menu_text_key")]
    public string? SubmitMenuTextKey { get; set; }

    [JsonPropertyName("submit_success_text_key")]
    public string? SubmitSuccessTextKey { get; set; }

    [JsonPropertyName("submit_fail_text_key")]
    public string? SubmitFailTextKey { get; set; }

    [JsonPropertyName("flow_id")]
    public string? FlowId { get; set; }

    [JsonPropertyName("grant_item_ids")]
    public List<int>? GrantItemIds { get; set; }

    /// <summary>
    /// Maps each flag name to a bool value, while the forbid list below holds names only.
    /// </summary>
    [JsonPropertyName("require_flags")]
    public Dictionary<string, bool>? RequireFlags { get; set; }

    [JsonPropertyName("forbid_flags")]
    public List<string>? ForbidFlags { get; set; }

    /// <summary>
    /// Stays 0, and DirectEnter stays false, when the key is absent.
    /// </summary>
    [JsonPropertyName("priority")]
    public int Priority { get; set; } = 0;

    [JsonPropertyName("direct_enter")]
    public bool DirectEnter { get; set; } = false;
}
