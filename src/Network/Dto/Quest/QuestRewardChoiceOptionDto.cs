using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

// Wire entry types that callers name but whose fields the library itself never touches.

/// <summary>
/// One reward choice of a quest prompt ("choices"). Nothing in the library reads a field of it:
/// the peer's fields are kept as they come (by name, unchanged) and written back on serialization.
/// </summary>
public sealed class QuestRewardChoiceOptionDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}
