/*
 * Defines immutable skill-effect records that each turn their constructor values into an
 * EffectStep through ToStep. Leaf steps hand a step type name and a dictionary of JSON parameters,
 * or null when they take none, to the inherited Step helper. Conditional and group steps build the
 * EffectStep themselves: they copy the base Target and lifecycle settings, set Author to the
 * record itself, and convert their child authors recursively, so a nested author tree becomes a
 * matching step tree.
 */
using Lordemex.SharedLogic.BattleProcess.SchemaV4;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill
{
    /// <summary>PlayShake::生成屏幕震动表现</summary>
    public sealed record PlayShakeStep(
        double AmplitudePx,
        double PeriodFrames,
        double ShakeFrames) : EffectAuthor
    {
        /// <summary>
        /// Each value goes through J under a fixed snake_case key. The key strings, not the
        /// property names, end up in the step, so renaming a property leaves the output unchanged.
        /// </summary>
        public override EffectStep ToStep() => Step("PlayShake", new Dictionary<string, JsonElement>
        {
            ["amplitude_px"] = J(AmplitudePx),
            ["period_frames"] = J(PeriodFrames),
            ["shake_frames"] = J(ShakeFrames),
        });
    }
    /// <summary>EmitSignal::发射业务信号</summary>
    public sealed record EmitSignalStep(string Trigger) : EffectAuthor
    {
        public override EffectStep ToStep() => Step("EmitSignal", new Dictionary<string, JsonElement>
        {
            ["trigger"] = J(Trigger),
        });
    }
    /// <summary>Conditional::条件分支</summary>
    public sealed record ConditionalStep(
        string Guard,
        EffectAuthor[] Then,
        EffectAuthor[]? Else = null) : EffectAuthor
    {
        /// <summary>
        /// The branches are held as converted step lists rather than JSON parameters, so the step
        /// is assembled here instead of through Step. Guard is passed through unchanged.
        /// </summary>
        public override EffectStep ToStep()
        {
            // Then is converted eagerly and must not be null. A null Else stays null through the
            // null-conditional operator rather than becoming an empty list.
            var step = new EffectStep
            {
                Type = "Conditional",
                Target = Target,
                RegisterLifecycle = RegisterLifecycle,
                BindToLifecycle = BindToLifecycle,
                Author = this,
                Guard = Guard,
                Then = Then.Select(e => e.ToStep()).ToList(),
                Else = Else?.Select(e => e.ToStep()).ToList(),
            };
            return step;
        }
    }

    /// <summary>ParallelGroup::效果单元（并行组合）</summary>
    public sealed record ParallelGroupStep(params EffectAuthor[] Effects) : EffectAuthor
    {
        /// <summary>
        /// Children convert in array order. With no arguments the params array is empty and Effects
        /// becomes an empty list. The shape matches SequenceGroupStep, and only the Type string
        /// differs.
        /// </summary>
        public override EffectStep ToStep() => new()
        {
            Type = "ParallelGroup",
            Target = Target,
            RegisterLifecycle = RegisterLifecycle,
            BindToLifecycle = BindToLifecycle,
            Author = this,
            Effects = Effects.Select(e => e.ToStep()).ToList(),
        };
    }
    /// <summary>SequenceGroup::效果单元（顺序组合）</summary>
    public sealed record SequenceGroupStep(params EffectAuthor[] Effects) : EffectAuthor
    {
        public override EffectStep ToStep() => new()
        {
            Type = "SequenceGroup",
            Target = Target,
            RegisterLifecycle = RegisterLifecycle,
            BindToLifecycle = BindToLifecycle,
            Author = this,
            Effects = Effects.Select(e => e.ToStep()).ToList(),
        };
    }

    /// <summary>FilterTarget::选定目标 / SetAttachBlock::将伤害阻断点设为可挂载点</summary>
    public sealed record FilterTargetStep() : EffectAuthor
    {
        /// <summary>
        /// This step takes no constructor values and passes null, rather than an empty dictionary,
        /// as its parameters.
        /// </summary>
        public override EffectStep ToStep() => Step("FilterTarget", null);
    }
    public sealed record SetAttachBlockStep() : EffectAuthor
    {
        public override EffectStep ToStep() => Step("SetAttachBlock", null);
    }

    /// <summary>AbsorbDamage::吸收当前伤害实例（传伤链）</summary>
    public sealed record AbsorbDamageStep(double Count) : EffectAuthor
    {
        public override EffectStep ToStep() => Step("AbsorbDamage", new Dictionary<string, JsonElement>
        {
            ["count"] = J(Count),
        });
    }

    /// <summary>持续伤害公式：<c>{"kind":"dot","flat_formula":"..."}</c></summary>
    public sealed record DotFormula(string FlatFormula)
    {
        /// <summary>
        /// Serializing an anonymous object keeps the JSON property names kind and flat_formula
        /// exactly as written. Kind is always dot.
        /// </summary>
        public JsonElement ToJson() => JsonSerializer.SerializeToElement(new
        {
            kind = "dot",
            flat_formula = FlatFormula
        });

        /// <summary>
        /// This is the typed counterpart of ToJson, with the same kind and formula.
        /// DealDotDamageStep uses the JSON form, not this one.
        /// </summary>
        public DamageFormulaSpec ToSpec() => new() { Kind = "dot", FlatFormula = FlatFormula };
    }
    /// <summary>DealDamage::持续伤害（DoT）</summary>
    public sealed record DealDotDamageStep(DotFormula Formula) : EffectAuthor
    {
        /// <summary>
        /// The step uses the general DealDamage type. Its DoT nature is carried only by kind inside
        /// the formula object.
        /// </summary>
        public override EffectStep ToStep() => Step("DealDamage", new Dictionary<string, JsonElement>
        {
            ["formula"] = Formula.ToJson(),
        });
    }

    /// <summary>TransferDamage::将当前目标承受的伤害按比例转移到其他目标</summary>
    public sealed record TransferDamageStep(double 默认转伤比例) : EffectAuthor
    {
        /// <summary>
        /// Unlike the other steps, the key here is the property's own name rather than a snake_case
        /// key.
        /// </summary>
        public override EffectStep ToStep() => Step("TransferDamage", new Dictionary<string, JsonElement>
        {
            ["默认转伤比例"] = J(默认转伤比例),
        });
    }
}
