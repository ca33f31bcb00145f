/*
 * Holds one possible exit from a quest stage: flags that must hold or must be unset, an optional
 * predicate, and the stage id it leads to.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.ContentProcess;

namespace Lordemex.SharedLogic.QuestProcess.Data;

public sealed class QuestBranchTransition
{
	[JsonPropertyName("require_flags")]
	public Dictionary<string, bool>? RequireFlags { get; set; }

	[JsonPropertyName("forbid_flags")]
	public List<string>? ForbidFlags { get; set; }

	[JsonPropertyName("predicate")]
	public Predicate? Predicate { get; set; }

	[JsonPropertyName("next_stage_id")]
	public int NextStageId { get; set; }
}
