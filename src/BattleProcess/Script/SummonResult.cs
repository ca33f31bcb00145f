/*
 * Reports a summon as an immutable record whose four required values serialize under snake-case
 * JSON keys.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Script;

public sealed record SummonResult(
    [property: JsonPropertyName("owner")] int Owner,
    [property: JsonPropertyName("slot")] int Slot,
    [property: JsonPropertyName("model_key")] string ModelKey,
    [property: JsonPropertyName("entry_kind")] string EntryKind);
