/*
 * Turns authoring records for skill-casting effects into generic EffectStep values. Each sealed
 * record inherits EffectAuthor and overrides ToStep, which calls the inherited Step helper with a
 * step name and a dictionary of parameters. Each parameter value is converted to a JsonElement
 * through the inherited J helper. Each step name matches the runtime case its summary names, and
 * the dictionary keys are snake_case names that differ from the property names.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill
{
    /// <summary>EnqueueNormalHit → runtime case "EnqueueNormalHit"。</summary>
    public sealed record EnqueueNormalHitStep(
        string HitDef = "普攻", string TargetSel = "primary_target",
        string SourceTag = "普攻", bool CountsToChengsheng = true,
        bool RepickIfDead = false, bool ToFront = false,
        string? TipSkillName = null, double DamageScale = 1.0) : EffectAuthor
    {
        /// <summary>
        /// The tip_skill key is always written, and a null TipSkillName becomes an empty string.
        /// CountsToChengsheng is stored under the shorter key counts_cs. With all defaults,
        /// damage_scale is 1.0 and every flag is false except counts_cs.
        /// </summary>
        public override EffectStep ToStep() => Step("EnqueueNormalHit", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["hit_def"] = J(HitDef), ["target"] = J(TargetSel), ["source_tag"] = J(SourceTag),
            ["counts_cs"] = J(CountsToChengsheng), ["repick_if_dead"] = J(RepickIfDead), ["to_front"] = J(ToFront),
            ["tip_skill"] = J(TipSkillName ?? ""), ["damage_scale"] = J(DamageScale),
        });
    }

    /// <summary>CastRandomOwnSkill → "CastRandomOwnSkill"。</summary>
    public sealed record CastRandomOwnSkillStep(string Category) : EffectAuthor
    {
        public override EffectStep ToStep() => Step("CastRandomOwnSkill", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["category"] = J(Category),
        });
    }

    /// <summary>GrantRandomSkill → "GrantRandomSkill"。</summary>
    public sealed record GrantRandomSkillStep(string Rarity, string CastType, string? SourceType = null) : EffectAuthor
    {
        public override EffectStep ToStep()
        {
            // Only rarity and cast_type are required. A GrantRandomSkillStep("r", "c") yields
            // exactly those two keys.
            var p = new Dictionary<string, System.Text.Json.JsonElement> { ["rarity"] = J(Rarity), ["cast_type"] = J(CastType) };
            // Unlike tip_skill above, source_type is left out entirely when it is null or empty,
            // rather than written as an empty string.
            if (!string.IsNullOrEmpty(SourceType)) p["source_type"] = J(SourceType);
            return Step("GrantRandomSkill", p);
        }
    }

    /// <summary>CastRandomDistinctOwnSkills → "CastRandomDistinctOwnSkills"。</summary>
    public sealed record CastRandomDistinctOwnSkillsStep(int Count, string Category = "active") : EffectAuthor
    {
        /// <summary>
        /// Count is passed through with no range check here, and category falls back to "active"
        /// when omitted.
        /// </summary>
        public override EffectStep ToStep() => Step("CastRandomDistinctOwnSkills", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["count"] = J(Count), ["category"] = J(Category),
        });
    }

    /// <summary>CastAllOwnSkills → "CastAllOwnSkills"。</summary>
    public sealed record CastAllOwnSkillsStep(string Category, string? ExcludeTag = null, string? IncludeElements = null) : EffectAuthor
    {
        public override EffectStep ToStep()
        {
            var p = new Dictionary<string, System.Text.Json.JsonElement> { ["category"] = J(Category) };
            // Each optional filter is added only when non-empty. For example, ExcludeTag "" with
            // IncludeElements null leaves category as the only key.
            if (!string.IsNullOrEmpty(ExcludeTag)) p["exclude_tag"] = J(ExcludeTag);
            if (!string.IsNullOrEmpty(IncludeElements)) p["include_elements"] = J(IncludeElements);
            return Step("CastAllOwnSkills", p);
        }
    }

    /// <summary>ScheduleExtraAction → runtime case "ScheduleExtraAction"。</summary>
    public sealed record ScheduleExtraActionStep(double Times = 1.0) : EffectAuthor
    {
        /// <summary>
        /// Times is a double, so fractional values pass through unchanged.
        /// </summary>
        public override EffectStep ToStep() => Step("ScheduleExtraAction", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["times"] = J(Times),
        });
    }

    /// <summary>AddResultCoef → runtime case "AddResultCoef"。</summary>
    public sealed record AddResultCoefStep(string Value) : EffectAuthor
    {
        /// <summary>
        /// Value is written as a JSON string, not a number, under the key value.
        /// </summary>
        public override EffectStep ToStep() => Step("AddResultCoef", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["value"] = J(Value),
        });
    }

    /// <summary>AddResultFlat → runtime case "AddResultFlat"。</summary>
    public sealed record AddResultFlatStep(string Value) : EffectAuthor
    {
        /// <summary>
        /// This uses the same value key and string encoding as AddResultCoef. Only the step name
        /// differs.
        /// </summary>
        public override EffectStep ToStep() => Step("AddResultFlat", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["value"] = J(Value),
        });
    }
}
