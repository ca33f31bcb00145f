/*
 * Immutable records that carry the outcome of battle script actions, serialized to JSON under
 * snake_case names set per property. Optional fields marked WhenWritingNull are dropped from the
 * JSON when null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Script
{
    public sealed record PetBlessTriggerResult(
        [property: JsonPropertyName("tier_count")] int TierCount,
        [property: JsonPropertyName("tier_name")] string TierName,
        [property: JsonPropertyName("cjjn_ball_id")] int CjjnBallId,
        [property: JsonPropertyName("evolved_skills")] IReadOnlyList<PetBlessEvolvedSkillResult> EvolvedSkills);

    /// <summary>
    /// When built with only an effect key, the record serializes to just effect_key; asset_path and
    /// fps appear only once set.
    /// </summary>
    public sealed record FxEffectResult(
        [property: JsonPropertyName("effect_key")] string EffectKey,
        [property: JsonPropertyName("asset_path"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? AssetPath = null,
        [property: JsonPropertyName("fps"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] float? Fps = null);

    /// <summary>
    /// Companion has no ignore condition, so a null companion is still written as "companion":
    /// null.
    /// </summary>
    public sealed record EscapeResult(
        [property: JsonPropertyName("success")] bool Success,
        [property: JsonPropertyName("companion")] int? Companion);

    /// <summary>
    /// CaptureResult(false) serializes to {"success":false}, because the defaulted nulls are
    /// omitted.
    /// </summary>
    public sealed record CaptureResult(
        [property: JsonPropertyName("success")] bool Success,
        [property: JsonPropertyName("probability"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] int? Probability = null,
        [property: JsonPropertyName("reason"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? Reason = null);

    public sealed record SummonResult(
        [property: JsonPropertyName("owner")] int Owner,
        [property: JsonPropertyName("slot")] int Slot,
        [property: JsonPropertyName("model_key")] string ModelKey,
        [property: JsonPropertyName("entry_kind")] string EntryKind);
}
