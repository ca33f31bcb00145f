/*
 * Describes one objective inside a stage: type, target, required count and optional filters, read
 * from JSON.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.QuestProcess.Data;

public class QuestObjective
{
	[JsonPropertyName("id")]
	public string Id { get; set; } = string.Empty;

	[JsonPropertyName("type")]
	public string Type { get; set; } = string.Empty;

	[JsonPropertyName("target")]
	public string Target { get; set; } = string.Empty;

	/// <summary>
	/// Defaults to 1 when the file omits it.
	/// </summary>
	[JsonPropertyName("count")]
	public int Count { get; set; } = 1;

	[JsonPropertyName("desc_key")]
	public string? DescKey { get; set; }

	/// <summary>
	/// Nullable filters stay null when absent, unlike allow_mutated, which falls back to false.
	/// </summary>
	[JsonPropertyName("min_level")]
	public int? MinLevel { get; set; }

	[JsonPropertyName("require_baby")]
	public bool? RequireBaby { get; set; }

	[JsonPropertyName("allow_mutated")]
	public bool AllowMutated { get; set; }
}
