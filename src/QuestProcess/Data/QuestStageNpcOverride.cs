/*
 * Describes how one NPC should change while a stage is active: visibility, interaction, name,
 * title, model, facing and position, gated by flags.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.QuestProcess.Data;

public sealed class QuestStageNpcOverride
{
	/// <summary>
	/// The key defaults to empty; scene_id and npc_id are separate optional fields.
	/// </summary>
	[JsonPropertyName("npc_key")]
	public string NpcKey { get; set; } = string.Empty;

	[JsonPropertyName("scene_id")]
	public int? SceneId { get; set; }

	[JsonPropertyName("npc_id")]
	public int? NpcId { get; set; }

	/// <summary>
	/// Each override is nullable, so an omitted key stays null rather than getting a default value.
	/// </summary>
	[JsonPropertyName("visible")]
	public bool? Visible { get; set; }

	[JsonPropertyName("interactable")]
	public bool? Interactable { get; set; }

	[JsonPropertyName("display_name_override")]
	public string? DisplayNameOverride { get; set; }

	[JsonPropertyName("title_override")]
	public string? TitleOverride { get; set; }

	[JsonPropertyName("model_override")]
	public string? ModelOverride { get; set; }

	[JsonPropertyName("direction_override")]
	public int? DirectionOverride { get; set; }

	[JsonPropertyName("heading_override")]
	public int? HeadingOverride { get; set; }

	[JsonPropertyName("x_override")]
	public double? XOverride { get; set; }

	[JsonPropertyName("y_override")]
	public double? YOverride { get; set; }

	/// <summary>
	/// Same shape as the flag gates on branch transitions: expected flag values, plus flags that
	/// must be unset.
	/// </summary>
	[JsonPropertyName("require_flags")]
	public Dictionary<string, bool>? RequireFlags { get; set; }

	[JsonPropertyName("forbid_flags")]
	public List<string>? ForbidFlags { get; set; }
}
