/*
 * Carries five required integers as an immutable record that serializes each one under a short
 * lowercase JSON key.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Script;

public sealed record OfficialAddonPacket(
    [property: JsonPropertyName("pid")] int Pid,
    [property: JsonPropertyName("turn")] int Turn,
    [property: JsonPropertyName("level")] int Level,
    [property: JsonPropertyName("aid")] int Aid,
    [property: JsonPropertyName("args")] int Args);
