/*
 * Turns typed effect records into generic effect steps: each ToStep override gathers its fields
 * into a string-keyed dictionary of JSON arguments and passes it, with a fixed step-type name, to
 * the inherited Step helper. Optional fields are left out of the dictionary when unset rather than
 * written with a default. Fixed-shape records write every key, even ScheduleDeferredCounterStep's
 * false repick_if_dead flag, and DrainDeferredCounterStep writes an empty dictionary.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// 刷新目标上的指定状态（可选持续回合与 mode）。
/// 字段名直接取 SLT 词表的值：<c>状态名</c>、<c>持续回合</c>、<c>mode</c>。
/// </summary>
public sealed record RefreshStatusStep(
    string 状态名,
    double? 持续回合 = null,
    string? Mode = null) : EffectAuthor
{
    /// <inheritdoc />
    public override EffectStep ToStep()
    {
        // The required status name is the only entry written unconditionally, so the result holds
        // one to three arguments.
        var args = new Dictionary<string, JsonElement>
        {
            ["状态名"] = J(状态名),
        };
        // The pattern unwraps the nullable duration. Null omits the key, while any value, even 0,
        // is written; for example 持续回合 = 2 adds an entry and null leaves only the name.
        if (持续回合 is { } v) args["持续回合"] = J(v);
        // Both null and an empty Mode skip the key. The null-forgiving operator only silences the
        // compiler after this check.
        if (!string.IsNullOrEmpty(Mode)) args["mode"] = J(Mode!);
        return Step("RefreshStatus", args);
    }
}

/// <summary>
/// 状态在两个个体间转移（来源 → 目的）。
/// </summary>
public sealed record TransferStatusStep(
    string 状态名,
    string 来源,
    string 目的) : EffectAuthor
{
    /// <inheritdoc />
    public override EffectStep ToStep() => Step(
        "TransferStatus",
        new()
        {
            ["状态名"] = J(状态名),
            ["来源"] = J(来源),
            ["目的"] = J(目的),
        });
}

/// <summary>
/// 按 Category 移除目标上的状态；<see cref="Max"/> 大于 0 时写入上限。
/// </summary>
public sealed record RemoveStatusByCategoryStep(
    string Category,
    double Max = 0,
    string? StatusFieldFilter = null) : EffectAuthor
{
    /// <inheritdoc />
    public override EffectStep ToStep()
    {
        var args = new Dictionary<string, JsonElement>
        {
            ["category"] = J(Category),
        };
        // The default 0 and any negative Max write no limit. Max = 3 adds "max", but Max = -1 does
        // not.
        if (Max > 0) args["max"] = J(Max);
        // Null and empty filters are treated the same and omitted.
        if (!string.IsNullOrEmpty(StatusFieldFilter)) args["status_field_filter"] = J(StatusFieldFilter!);
        return Step("RemoveStatusByCategory", args);
    }
}

/// <summary>
/// 给全体我方单位回复 HP（默认排除当前目标）。
/// <paramref name="ExcludeCurrentTarget"/> 为 false 时不写 <c>exclude_current_target</c>。
/// </summary>
public sealed record HealAllAlliesStep(
    string Amount,
    bool ExcludeCurrentTarget = true) : EffectAuthor
{
    /// <inheritdoc />
    public override EffectStep ToStep()
    {
        var args = new Dictionary<string, JsonElement>
        {
            ["amount"] = J(Amount),
        };
        // Only true writes the flag, so passing false produces the same arguments as a step whose
        // key is simply absent.
        if (ExcludeCurrentTarget) args["exclude_current_target"] = J(true);
        return Step("HealAllAllies", args);
    }
}

/// <summary>
/// 调用一次其他技能。
/// </summary>
public sealed record CallSkillStep(string Skill) : EffectAuthor
{
    /// <inheritdoc />
    public override EffectStep ToStep() => Step(
        "CallSkill",
        new()
        {
            ["skill"] = J(Skill),
        });
}

/// <summary>
/// 排程延迟反击。<paramref name="RepickIfDead"/> ⇒ <c>repick_if_dead</c>。
/// </summary>
public sealed record ScheduleDeferredCounterStep(
    string Skill,
    bool RepickIfDead = false) : EffectAuthor
{
    /// <inheritdoc />
    public override EffectStep ToStep() => Step(
        "ScheduleDeferredCounter",
        new()
        {
            ["skill"] = J(Skill),
            ["repick_if_dead"] = J(RepickIfDead),
        });
}

/// <summary>
/// 清空排队中的延迟反击。无参。
/// </summary>
public sealed record DrainDeferredCounterStep() : EffectAuthor
{
    /// <inheritdoc />
    public override EffectStep ToStep() => Step(
        "DrainDeferredCounter",
        new());
}
