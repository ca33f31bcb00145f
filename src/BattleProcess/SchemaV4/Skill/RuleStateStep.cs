/*
 * Each record turns its constructor values into an EffectStep: it fills a string-keyed map of
 * JsonElement values, wrapping each value with J, and passes that map to Step with a fixed step
 * kind name. Some optional values are added only when set, so a missing key stands for the
 * default. The Chinese-named records use Chinese map keys.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>修改属性。</summary>
public sealed record ModifyAttributeStep(string Attr, string Value, string? ContribKey = null) : EffectAuthor
{
    public override EffectStep ToStep()
    {
        var n = new Dictionary<string, JsonElement>
        {
            ["attr"]  = J(Attr),
            ["value"] = J(Value),
        };
        // A null ContribKey and an empty one both leave the key out.
        if (!string.IsNullOrEmpty(ContribKey)) n["contrib_key"] = J(ContribKey);
        return Step("ModifyAttribute", n);
    }
}

/// <summary>修改资源。</summary>
public sealed record ModifyResourceStep(string Key, string Value, string? Mode = null) : EffectAuthor
{
    public override EffectStep ToStep()
    {
        var n = new Dictionary<string, JsonElement> { ["key"] = J(Key), ["value"] = J(Value) };
        // Mode follows the same rule: null and empty both leave the key out.
        if (!string.IsNullOrEmpty(Mode)) n["mode"] = J(Mode);
        return Step("ModifyResource", n);
    }
}

/// <summary>修改技能消耗。</summary>
public sealed record ModifyCostStep(string Resource, string Mult, string Flat = "0") : EffectAuthor
{
    public override EffectStep ToStep()
    {
        var n = new Dictionary<string, JsonElement>
        {
            ["resource"] = J(Resource),
            ["mult"]     = J(Mult),
        };
        // Flat is compared as text, so "0" is left out but "0.0" is still written.
        if (Flat != "0") n["flat"] = J(Flat);
        return Step("ModifyCost", n);
    }
}

/// <summary>直接设置单位字段。</summary>
public sealed record SetUnitFieldStep(string Field, string Value) : EffectAuthor
{
    public override EffectStep ToStep() => Step("SetUnitField",
        new Dictionary<string, JsonElement> { ["field"] = J(Field), ["value"] = J(Value) });
}

/// <summary>设置已存在状态体的字段。</summary>
public sealed record SetStatusFieldStep(string Field, string Value) : EffectAuthor
{
    public override EffectStep ToStep() => Step("SetStatusField",
        new Dictionary<string, JsonElement> { ["field"] = J(Field), ["value"] = J(Value) });
}

/// <summary>字段增量。</summary>
public sealed record IncrementFieldStep(string 字段, double 值) : EffectAuthor
{
    public override EffectStep ToStep() => Step("IncrementField",
        new Dictionary<string, JsonElement> { ["字段"] = J(字段), ["值"] = J(值) });
}

public sealed record ModifyCooldownStep(string Skill, string Mode = "set", int Value = 0) : EffectAuthor
{
    /// <summary>
    /// Mode and value are always written, even at their defaults of "set" and 0.
    /// </summary>
    public override EffectStep ToStep() => Step("ModifyCooldown",
        new Dictionary<string, JsonElement> { ["skill"] = J(Skill), ["mode"] = J(Mode), ["value"] = J(Value) });
}

public sealed record ConsumeStatusStep(string 状态名, double 层数 = 1) : EffectAuthor
{
    /// <summary>
    /// 层数 is always written, even at its default of 1.
    /// </summary>
    public override EffectStep ToStep() => Step("ConsumeStatus",
        new Dictionary<string, JsonElement> { ["状态名"] = J(状态名), ["层数"] = J(层数) });
}
