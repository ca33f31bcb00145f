/*
 * Defines JSON battle-effect records. An EffectNode always carries a kind string and a unit
 * number, plus optional payload fields that System.Text.Json omits whenever they are null, so each
 * node's JSON holds only the fields that were set. PetBlessEvolvedSkillResult is a positional
 * record whose four values are always written.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.BattleProcess.Script
{
    /// <summary>
    /// Immutable record with init-only properties, so variants are built with `with` expressions.
    /// Value equality compares every property, and list and object fields compare by their own
    /// Equals.
    /// </summary>
    public sealed record EffectNode
    {
        /// <summary>
        /// The required modifier makes every object initializer set Kind.
        /// </summary>
        [JsonPropertyName("kind")] public required string Kind { get; init; }
        /// <summary>
        /// Unit is a non-nullable int with no ignore condition, so it is always written, as 0 when
        /// never set.
        /// </summary>
        [JsonPropertyName("unit")] public int Unit { get; init; }

        /// <summary>
        /// WhenWritingNull drops the "amount" key when Amount is null, so readers can tell an unset
        /// amount from an explicit 0. The same rule holds for every optional field below.
        /// </summary>
        [JsonPropertyName("amount"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public long? Amount { get; init; }

        [JsonPropertyName("resource_id"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? ResourceId { get; init; }
        [JsonPropertyName("source_id"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? SourceId { get; init; }
        [JsonPropertyName("before"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public long? Before { get; init; }
        [JsonPropertyName("after"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public long? After { get; init; }

        [JsonPropertyName("status_id"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? StatusId { get; init; }
        [JsonPropertyName("op"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Op { get; init; }
        [JsonPropertyName("reason"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Reason { get; init; }
        [JsonPropertyName("rounds"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? Rounds { get; init; }
        [JsonPropertyName("stacks"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? Stacks { get; init; }
        /// <summary>
        /// An empty list is still written as [], since only null is skipped.
        /// </summary>
        [JsonPropertyName("shield_parts"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IReadOnlyList<ShieldResultPart>? ShieldParts { get; init; }
        [JsonPropertyName("official_addon"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public OfficialAddonPacket? OfficialAddon { get; init; }
        [JsonPropertyName("summon"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public SummonResult? Summon { get; init; }
        [JsonPropertyName("shape_change"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ShapeChangeResult? ShapeChange { get; init; }
        [JsonPropertyName("escape"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public EscapeResult? Escape { get; init; }
        [JsonPropertyName("capture"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public CaptureResult? Capture { get; init; }
        [JsonPropertyName("fx"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public FxEffectResult? Fx { get; init; }
        [JsonPropertyName("battle_env"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public BattleEnvOpPayload? BattleEnv { get; init; }
        [JsonPropertyName("pet_bless_trigger"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public PetBlessTriggerResult? PetBlessTrigger { get; init; }
    }

    /// <summary>
    /// The property: target puts each JsonPropertyName on the generated property rather than on the
    /// constructor parameter, so the snake_case keys apply.
    /// </summary>
    public sealed record PetBlessEvolvedSkillResult(
        [property: JsonPropertyName("name")] string Name,
        [property: JsonPropertyName("from_skill")] string FromSkill,
        [property: JsonPropertyName("zishu_id")] int ZishuId,
        [property: JsonPropertyName("is_super")] bool IsSuper);
}
