/*
 * Describes one quest stage: its objectives, how many must pass, and where it goes next, either a
 * fixed next id or conditional transitions, plus NPC overrides.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.QuestProcess.Data;

public class QuestStage
{
	/// <summary>
	/// QuestDefinition.StageById matches on this id.
	/// </summary>
	[JsonPropertyName("id")]
	public int Id { get; set; }

	[JsonPropertyName("desc_key")]
	public string? DescKey { get; set; }

	[JsonPropertyName("objectives")]
	public List<QuestObjective> Objectives { get; set; } = new List<QuestObjective>();

	[JsonPropertyName("objective_pass_count")]
	public int? ObjectivePassCount { get; set; }

	[JsonPropertyName("next_stage_id")]
	public int? NextStageId { get; set; }

	[JsonPropertyName("is_terminal")]
	public bool IsTerminal { get; set; }

	[JsonPropertyName("transitions")]
	public List<QuestBranchTransition>? Transitions { get; set; }

	/// <summary>
	/// Left out of serialized output when null.
	/// </summary>
	[JsonPropertyName("npc_overrides")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public List<QuestStageNpcOverride>? NpcOverrides { get; set; }
}
