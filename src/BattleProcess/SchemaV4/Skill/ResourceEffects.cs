/*
 * Defines effect authors for status duration, hit rate and resource snapshots; each record turns
 * its values into a named EffectStep by filling a string-keyed dictionary of JSON elements through
 * the inherited J helper and passing it to Step.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill
{
    /// <summary>BattleActionRuntimeHelpers.ApplyBossSkillModifyStateDuration — 修改期数。</summary>
    public sealed record ModifyStatusDurationStep(string 状态名, string Delta = null, double 回合 = 0) : EffectAuthor
    {
        public override EffectStep ToStep()
        {
            // The status name is always written; the two optional values follow only when set, so
            // a call with just a name yields a one-entry dictionary.
            var p = new Dictionary<string, System.Text.Json.JsonElement> { ["状态名"] = J(状态名) };
            if (!string.IsNullOrEmpty(Delta)) p["delta"] = J(Delta);
            // A zero 回合 counts as absent, while any nonzero value, negative included, is written.
            if (回合 != 0) p["回合"] = J(回合);
            return Step("ModifyStatusDuration", p);
        }
    }

    /// <summary>ActionEffectsPipeline.ApplyAttackActionFlags — 修改技能命中率。</summary>
    public sealed record ModifyHitRateStep(string Value) : EffectAuthor
    {
        public override EffectStep ToStep() => Step("ModifyHitRate", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["value"] = J(Value),
        });
    }

    /// <summary>BattleActionRuntimeHelpers.TryStoreBossSkillKeyedResource — 以当前资源存入命名快照。</summary>
    public sealed record SnapshotResourceStep(string Key, string Resources) : EffectAuthor
    {
        /// <summary>
        /// Uses the same key and resources parameter names as RestoreResourceStep, so the two steps
        /// line up through a matching Key.
        /// </summary>
        public override EffectStep ToStep() => Step("SnapshotResource", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["key"] = J(Key), ["resources"] = J(Resources),
        });
    }

    /// <summary>BattleActionRuntimeHelpers.TryRestoreBossSkillKeyedResource — 读取命名快照并写回资源。</summary>
    public sealed record RestoreResourceStep(string Key, string Resources) : EffectAuthor
    {
        public override EffectStep ToStep() => Step("RestoreResource", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["key"] = J(Key), ["resources"] = J(Resources),
        });
    }
}
