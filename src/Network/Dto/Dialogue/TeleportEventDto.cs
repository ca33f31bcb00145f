using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Dialogue;

// Wire entry types that callers name but whose fields the library itself never touches.

/// <summary>
/// Teleport of a confirmed transfer ("teleport"). Nothing in the library reads a field of it:
/// the peer's fields are kept as they come (by name, unchanged) and written back on serialization.
/// </summary>
public sealed class TeleportEventDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}
