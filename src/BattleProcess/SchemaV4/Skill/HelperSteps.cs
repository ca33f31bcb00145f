/*
 * Each sealed record holds one skill effect's parameters, and its ToStep override puts those
 * values into a string-keyed JsonElement dictionary that it passes, with a fixed step name, to the
 * inherited Step helper. Several steps write optional keys only when a value is set, so the
 * dictionary can be empty. The records share no state, and ToStep can be called in any order.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

public sealed record AddTargetCountStep(string Value) : EffectAuthor {
    public override EffectStep ToStep() => Step("AddTargetCount", new Dictionary<string, JsonElement> { ["value"] = J(Value) });
}
/// <summary>
/// Pct defaults to 0.10, and the pct key is written even when that default is used.
/// </summary>
public sealed record RandomAttrDebuffStep(double Pct = 0.10) : EffectAuthor {
    public override EffectStep ToStep() => Step("RandomAttrDebuff", new Dictionary<string, JsonElement> { ["pct"] = J(Pct) });
}
public sealed record StoreTargetIdStep(string Field) : EffectAuthor {
    public override EffectStep ToStep() => Step("StoreTargetId", new Dictionary<string, JsonElement> { ["field"] = J(Field) });
}
public sealed record AddHealMultiplierStep(string Value) : EffectAuthor {
    public override EffectStep ToStep() => Step("AddHealMultiplier", new Dictionary<string, JsonElement> { ["value"] = J(Value) });
}
/// <summary>
/// Each penetration key is skipped when its string is null or empty, so a record with neither value
/// set passes Step an empty dictionary.
/// </summary>
public sealed record ApplyDefensePenetrationStep(string? Flat = null, string? Pct = null) : EffectAuthor {
    public override EffectStep ToStep() {
        var p = new Dictionary<string, JsonElement>();
        if (!string.IsNullOrEmpty(Flat)) p["flat"] = J(Flat);
        if (!string.IsNullOrEmpty(Pct)) p["pct"] = J(Pct);
        return Step("ApplyDefensePenetration", p);
    }
}
/// <summary>修正暴擊率，以倍率參數 <c>倍率</c> 輸出 ModifyCritRate step。</summary>
public sealed record ModifyCritRateStep(double 倍率) : EffectAuthor {
    public override EffectStep ToStep() => Step("ModifyCritRate", new Dictionary<string, JsonElement> { ["倍率"] = J(倍率) });
}
/// <summary>
/// This produces the same step name as ModifyCritDamageExprStep, and the two differ only in their
/// parameter key, 倍率 here and 倍率_expr there.
/// </summary>
public sealed record ModifyCritDamageStep(double 倍率) : EffectAuthor {
    public override EffectStep ToStep() => Step("ModifyCritDamage", new Dictionary<string, JsonElement> { ["倍率"] = J(倍率) });
}
public sealed record ModifyCritDamageExprStep(string 倍率Expr) : EffectAuthor {
    /// <summary>動態算式版：以算式字串 <c>倍率_expr</c> 輸出 ModifyCritDamage step，例<c>"10 + buff_grave_level * 40"</c>。</summary>
    public override EffectStep ToStep() => Step("ModifyCritDamage", new Dictionary<string, JsonElement> { ["倍率_expr"] = J(倍率Expr) });
}
/// <summary>動態加值暴擊率：以算式字串 <c>加值_expr</c> 輸出 ModifyCritRateAdd step。</summary>
public sealed record ModifyCritRateAddExprStep(string 加值Expr) : EffectAuthor {
    public override EffectStep ToStep() => Step("ModifyCritRateAdd", new Dictionary<string, JsonElement> { ["加值_expr"] = J(加值Expr) });
}
public sealed record ModifySealRateStep(string? Add = null, string? Mult = null) : EffectAuthor {
    public override EffectStep ToStep() {
        var p = new Dictionary<string, JsonElement>();
        if (!string.IsNullOrEmpty(Add)) p["add"] = J(Add);
        if (!string.IsNullOrEmpty(Mult)) p["mult"] = J(Mult);
        return Step("ModifySealRate", p);
    }
}
public sealed record ModifyFleeThresholdStep(int Add = 0, bool Disable = false) : EffectAuthor {
    public override EffectStep ToStep() {
        var p = new Dictionary<string, JsonElement>();
        // An Add of 0 leaves out the add key entirely, and Disable is written as the number 1
        // rather than as a boolean.
        if (Add != 0) p["add"] = J(Add);
        if (Disable) p["disable"] = J(1);
        return Step("ModifyFleeThreshold", p);
    }
}
