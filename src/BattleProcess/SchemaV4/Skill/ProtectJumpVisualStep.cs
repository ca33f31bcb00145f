/*
 * Produces the ProtectJumpVisual effect step, writing each of its three fields only when it
 * carries a value.
 */
using System.Collections.Generic;
using System.Text.Json;

using static Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill.EffectAuthor;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// <c>ProtectJumpVisual(保护特效?, 保护音效?, 跳位速度?)</c>。可选字段：`保护特效`（字符串，空则不发）、`保护音效`（字符串，空则不发）、`跳位速度`（0 则不发）。
/// </summary>
public sealed record ProtectJumpVisualStep(
    string 保护特效 = null,
    string 保护音效 = null,
    double 跳位速度 = 0)
    : EffectAuthor
{
    public override EffectStep ToStep()
    {
        var p = new Dictionary<string, JsonElement>();
        // Null or empty strings are skipped, so a record with 保护特效 = "" sends no 保护特效 key.
        if (!string.IsNullOrEmpty(保护特效)) p["保护特效"] = J(保护特效);
        if (!string.IsNullOrEmpty(保护音效)) p["保护音效"] = J(保护音效);
        // 跳位速度 is omitted only at exactly 0, so a negative speed is still written.
        if (跳位速度 != 0) p["跳位速度"] = J(跳位速度);
        return Step("ProtectJumpVisual", p);
    }
}
