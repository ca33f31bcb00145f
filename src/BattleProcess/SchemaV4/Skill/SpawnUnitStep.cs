/*
 * Builds the SpawnUnit effect step, always writing all four fields so that defaults are sent as
 * explicit values.
 */
using System.Collections.Generic;
using System.Text.Json;

using static Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill.EffectAuthor;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// <c>SpawnUnit(monster_type, count?, owner_unit_number?, team?)</c> — DSL schema case 名 <c>SpawnUnit</c>。
/// </summary>
public sealed record SpawnUnitStep(
    long MonsterType,
    long Count = 1,
    long OwnerUnitNumber = 0,
    long Team = -1)
    : EffectAuthor
{
    /// <summary>
    /// For example, SpawnUnitStep(7) yields monster_type 7, count 1, owner_unit_number 0 and team
    /// -1.
    /// </summary>
    public override EffectStep ToStep() => Step("SpawnUnit", new Dictionary<string, JsonElement>
    {
        ["monster_type"] = J(MonsterType),
        ["count"] = J(Count),
        ["owner_unit_number"] = J(OwnerUnitNumber),
        ["team"] = J(Team),
    });
}
