using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.QuestProcess.Data;

/// <summary>
/// Links a quest to a counter key and to prompts keyed by integer.
/// </summary>
public sealed class QuestTracker
{
	[JsonPropertyName("counter_key")]
	[JsonRequired]
	public string CounterKey { get; init; } = "";

	/// <summary>
	/// Both properties are JSON-required, so deserialization throws if either is absent;
	/// SortedDictionary keeps prompts in ascending key order.
	/// </summary>
	[JsonPropertyName("prompts")]
	[JsonRequired]
	public SortedDictionary<int, QuestTrackerPrompt> Prompts { get; init; } = new SortedDictionary<int, QuestTrackerPrompt>();
}
