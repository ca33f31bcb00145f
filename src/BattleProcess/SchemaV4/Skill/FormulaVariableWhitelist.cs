/*
 * Checks formula text for member accesses of the form Owner.Member whose member name is not on an
 * allow-list. The allow-list starts as a fixed set of mixed ASCII and CJK identifiers. The static
 * constructor then extends it once with every key from BattleResourceRegistry.AllKeys.
 * FindUnknownMembers scans a formula with a regex and returns each unlisted member name once, in
 * first-seen order. Bare names written without a dot prefix are never checked.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Registry;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill
{
    public static class FormulaVariableWhitelist
    {
        /// <summary>
        /// Public and mutable, so other code can add names at run time. It uses the default
        /// case-sensitive comparer, which is why spellings like "Dodge" and "dodge" are listed
        /// separately.
        /// </summary>
        public static readonly HashSet<string> LegalMembers = new HashSet<string>
        {
            "Level", "等级", "Hp", "气血", "MaxHp", "最大气血", "Mp", "魔法", "MaxMp", "最大魔法",
            "Rage", "愤怒", "MaxRage", "最大愤怒", "MagicCostMultiplier", "mbs",
            "魔法倍数", "MagicPower", "SpellPower", "灵力", "Speed", "速度", "Hit", "命中",
            "Dodge", "dodge", "躲闪", "SpellCritChance", "法暴", "PhysicalDamage", "物理伤害",
            "PhysicalDefense", "物理防御", "MagicDamage", "法术伤害", "MagicDefense", "法术防御", "BasePhysicalDamage", "基础物理伤害",
            "BasePhysicalDefense", "基础物理防御", "BaseMagicDamage", "基础法术伤害", "BaseMagicDefense", "基础法术防御", "BaseSpeed", "基础速度",
            "MagicCultivation", "修炼", "法术修炼", "MagicDefenseCultivation", "法防修炼", "法术防御修炼", "AttackCultivation", "攻击修炼",
            "物理修炼", "PhysicalCultivation", "PhysicalDefenseCultivation", "防御修炼", "物理防御修炼", "EquipDamage", "装备伤害", "SummonAttack",
            "召唤兽攻击", "SpellDamageResult", "法术结果", "WeaponDamage", "武器伤害", "element", "Element", "五行",
            "防御五行", "WillPoints", "will_points", "战意", "SuperWillPoints", "super_will_points", "超级战意",
            "Constitution", "体质", "Mana", "魔力", "Strength", "力量", "Endurance", "Stamina", "耐力", "Agility", "敏捷",
            "FirstHitPhysicalPerTurn", "首次被伤每回物理", "FirstHitPhysicalCount", "首次被伤物理", "FixedDamage", "固伤", "FixedDamagePct", "固伤百分比",
            "FixedCorrection", "固伤修正", "FixedCritLevel", "固伤暴击等级", "AntiFixedCritLevel", "抗固伤暴击等级", "SkillLevel", "技能等级",
            "is_character", "是否角色", "角色", "IsAlive", "门派", "鬼魂", "is_ghost", "Ghost",
            "抗法特性", "AntiMagicTrait", "抗物特性", "AntiPhysicalTrait", "法术暴击等级", "SpellCritLevel", "spell_crit_level", "是精英头领",
            "is_elite_boss", "IsEliteBoss", "IsExtraAction", "额外行动", "Master", "主人", "护盾损失", "盾损失", "ShieldLoss",
            "AttackStyle", "attack_style", "攻击方式", "DamageRatio", "伤害比", "FriendlyFire", "友伤", "IsPointSelect", "is_point_select", "点选",
            "battle_round", "回合数", "行动次数", "action_count", "ActionCount", "battle_type_id", "战斗类型", "IsNight",
            "is_night", "夜晚", "白天", "天气", "时辰昼夜", "TargetCount", "target_count", "目标数",
            "目标个数", "参战玩家数", "召唤兽列表", "周围_格", "阵法", "是点选目标", "点选目标", "is_primary_target",
            "target_is_primary",
            "Fightdiwo", "Fighttxz", "Fightztqz", "Fight特效加速",
            "SkillBonus", "ExtraData", "Fields", "Statuses", "NamedModifiers", "Derived",
        };
        /// <summary>
        /// Group 1 captures the identifier after the dot, and whitespace around the dot is allowed,
        /// as in "self . Hp". The lookbehind stops a match from starting inside an identifier or
        /// right after a dot. In "a.b.c" only "b" is captured: matches do not overlap, and "c"
        /// follows a dot. A leading digit cannot start the owner, so "1.5" never matches.
        /// </summary>
        private static readonly Regex MemberAccess = new Regex(@"(?<![\w一-龥.])[A-Za-z_一-龥][\w一-龥]*\s*\.\s*([A-Za-z_一-龥][\w一-龥]*)", RegexOptions.Compiled);

        /// <summary>
        /// Runs once before the class is first used, after the field initializer has built
        /// LegalMembers, so the registry keys extend the fixed list.
        /// </summary>
        static FormulaVariableWhitelist()
        {
            foreach (var k in BattleResourceRegistry.AllKeys) LegalMembers.Add(k);
        }

        /// <summary>
        /// Returns an empty list for null or empty input. For "self.Hp + foo.Bar + x.Bar" it
        /// returns ["Bar"]: Hp is allowed, the first Bar is added, and the second is skipped by the
        /// seen set.
        /// </summary>
        public static List<string> FindUnknownMembers(string formula)
        {
            var bad = new List<string>();
            if (string.IsNullOrEmpty(formula)) return bad;
            var seen = new HashSet<string>();
            foreach (Match m in MemberAccess.Matches(formula))
            {
                var member = m.Groups[1].Value;
                // The allow-list check comes first, so the seen set only ever holds unknown names.
                if (LegalMembers.Contains(member)) continue;
                if (!seen.Add(member)) continue;
                bad.Add(member);
            }
            return bad;
        }
    }
}
