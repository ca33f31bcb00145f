/*
 * One tracker prompt: a required text key plus optional per-scene text keys.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.QuestProcess.Data;

public sealed class QuestTrackerPrompt
{
	[JsonPropertyName("text_key")]
	[JsonRequired]
	public string TextKey { get; init; } = "";

	/// <summary>
	/// Keyed by scene id; empty when the file omits it.
	/// </summary>
	[JsonPropertyName("scene_text_keys")]
	public Dictionary<int, string> SceneTextKeys { get; init; } = new Dictionary<int, string>();
}
