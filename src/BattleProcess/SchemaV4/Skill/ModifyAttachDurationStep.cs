/*
 * Turns a ModifyAttachDuration record into its effect step, always writing both 倍率 and 额外回合上限.
 */
using System.Collections.Generic;
using System.Text.Json;
using static Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill.EffectAuthor;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// <c>ModifyAttachDuration(倍率, 额外回合上限?)</c>。字段：`倍率`（必填）、`额外回合上限`（默认 0）。
/// </summary>
public sealed record ModifyAttachDurationStep(
    double 倍率,
    int 额外回合上限 = 0)
    : EffectAuthor
{
    /// <summary>
    /// 额外回合上限 is written even at its default 0, so the map always holds exactly two keys.
    /// </summary>
    public override EffectStep ToStep() => Step("ModifyAttachDuration", new Dictionary<string, JsonElement>
    {
        ["倍率"] = J(倍率),
        ["额外回合上限"] = J(额外回合上限),
    });
}
