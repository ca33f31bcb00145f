/*
 * Builds the DespawnUnit effect step. The unit number is always written to the parameter map, and
 * a reason is added only when one is given.
 */
using System.Collections.Generic;
using System.Text.Json;

using static Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill.EffectAuthor;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// <c>DespawnUnit(unit_number, reason?)</c> — DSL schema case 名 <c>DespawnUnit</c>。
/// </summary>
public sealed record DespawnUnitStep(
    long UnitNumber,
    string Reason = null)
    : EffectAuthor
{
    public override EffectStep ToStep()
    {
        var p = new Dictionary<string, JsonElement> { ["unit_number"] = J(UnitNumber) };
        // A null or empty Reason leaves the reason key out entirely.
        if (!string.IsNullOrEmpty(Reason)) p["reason"] = J(Reason);
        return Step("DespawnUnit", p);
    }
}
