/*
 * Looks up a unit's level in a named skill by searching BattleSkills source by source in a fixed
 * priority order, with separate handling for non-player units and sect skills.
 */
using System.Collections.Generic;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

namespace Lordemex.SharedLogic.BattleProcess.Entities;

public static class BattleUnitExtensions
{
    /// <summary>
    /// 技能等级查找（来源优先级）：
    /// 主动(法术) > 附加状态 > 追加法术 > 披坚执锐(技能) > 师门加成。
    /// 假人/NPC（PlayerId 无值或为 0）一律按 <c>level + 10</c> 计算。
    /// </summary>
    public static int GetSkillLevel(this BattleUnit unit, string skillName)
    {
        if (unit == null) return 0;
        if (string.IsNullOrEmpty(skillName)) return 0;

        // 假人/NPC：id 无值或为 0 视为虚拟单位，直接按 level+10 计算
        if (unit.PlayerId is null or 0) return unit.Level + 10;

        // The first source in LevelLookupOrder that has a matching entry wins. Within one source,
        // the earliest entry in the list wins.
        foreach (var source in LevelLookupOrder)
        {
            foreach (var s in unit.BattleSkills)
                if (s.Source == source && s.Name == skillName)
                    return s.Level;
        }

        // 师门加成（附加/披坚不命中时的末位回落）
        if (unit.Type == UnitType.Character && unit.Sect != "无门派")
        {
            // This fallback applies only to characters whose Sect is not "无门派". It adds the
            // meridian bonus for the skill, for example level 80 plus a bonus of 5 gives 85, and a
            // missing bonus adds 0.
            foreach (var s in unit.BattleSkills)
                if (s.Source == "师门" && s.Name == skillName)
                    return s.Level + unit.MeridianSkillLevelBonus.GetValueOrDefault(skillName);
        }

        return 0;
    }

    private static readonly string[] LevelLookupOrder = { "主动", "附加状态", "追加法术", "披坚执锐" };
}
