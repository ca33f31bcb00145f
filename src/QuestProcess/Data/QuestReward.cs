/*
 * Describes one reward as a type string plus free-form arguments from JSON.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.QuestProcess.Data;

public class QuestReward
{
	[JsonPropertyName("type")]
	public string Type { get; set; } = string.Empty;

	/// <summary>
	/// System.Text.Json deserializes object-typed values as JsonElement.
	/// </summary>
	[JsonPropertyName("args")]
	public Dictionary<string, object>? Args { get; set; }
}
