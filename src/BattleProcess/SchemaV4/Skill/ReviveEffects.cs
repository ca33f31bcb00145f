/*
 * Defines effect authors for moving HP between units and reviving them; each record converts its
 * values into a named EffectStep whose parameters are JSON elements built by the inherited J
 * helper.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill
{
    /// <summary>Entity.ApplyTransferHp — 从来源抽 pct 比例的存量气血给目标。</summary>
    public sealed record TransferHpStep(string To, string Source, string Pct, bool ExcludeSelf = false, double KeepMin = 0) : EffectAuthor
    {
        /// <summary>
        /// Every parameter is written, including exclude_self and keep_min at their defaults of
        /// false and 0.
        /// </summary>
        public override EffectStep ToStep() => Step("TransferHp", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["to"] = J(To), ["source"] = J(Source), ["pct"] = J(Pct),
            ["exclude_self"] = J(ExcludeSelf), ["keep_min"] = J(KeepMin),
        });
    }

    /// <summary>Entity.Revive — 比例/数值为 0 时不写入参数。</summary>
    public sealed record ReviveUnitStep(double HpRatio = 0, double HpValue = 0, bool Silent = false, bool IgnoreReviveBlock = false) : EffectAuthor
    {
        public override EffectStep ToStep()
        {
            // With every argument at its default the dictionary stays empty and the step carries
            // no parameters.
            var p = new Dictionary<string, System.Text.Json.JsonElement>();
            // Only positive amounts are written, so HpRatio 0 or -0.5 leaves hp_ratio out
            // entirely.
            if (HpRatio > 0) p["hp_ratio"] = J(HpRatio);
            if (HpValue > 0) p["hp_value"] = J(HpValue);
            if (Silent) p["silent"] = J(true);
            if (IgnoreReviveBlock) p["ignore_revive_block"] = J(true);
            return Step("ReviveUnit", p);
        }
    }

    /// <summary>SkillCombatPrimitives.ApplyRevive — 目标复活，按气血比例/魔法比例结算。</summary>
    public sealed record ReviveStep(double 气血比例 = 1.0, double 魔法比例 = 0.0,
        bool IgnoreReviveBlock = false) : EffectAuthor
    {
        public override EffectStep ToStep() => Step("Revive", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["气血比例"] = J(气血比例), ["魔法比例"] = J(魔法比例), ["ignore_revive_block"] = J(IgnoreReviveBlock),
        });
    }
}
