/*
 * Derives a benchmark party member's final combat snapshot by stacking, in a fixed order,
 * allocated points, mount, green, suit and role bonuses onto five base stats. It then converts
 * those stats by race into combat figures and adds equipment, gem, skill, LingShi, ZhongLingShi
 * and YuPo contributions, minimum floors and layer-21 percentage effects. ComputeMemberSnapshot
 * calls BuildExtendedStats for secondary ratings and takes a ready pet list and an optional mount
 * from its caller. BuildPetMatrixForMember picks an archetype per pet slot, which a ShenShou plan
 * entry can override. BuildMountSnapshotForMember fills the Level, Goodwill and TotalGrowth fields
 * that gate the mount bonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Network.Dto.Game;
using Lordemex.SharedLogic.Interoperability;
using Lordemex.SharedLogic.BattleProcess.Config;

namespace Lordemex.SharedLogic.DirectorBenchmark
{
    /// <summary>
    /// 标尺战斗已上线配置域。
    /// </summary>
    public sealed partial class BenchmarkProfilesConfigDomain : IVersionedConfigDomain
    {
        // ════════ 单成员标尺快照 ════════

        /// <summary>
        /// 加点 + 坐骑 + 绿字 + 套装 + 装备 + 宝石 + 辅助/门派技能 + 灵石 + 中级灵石 + 玉魄 + 装备层21特效 → 最终快照。
        /// 坐骑传入 null 或 Level==0 时不加成。
        /// </summary>
        private static BenchmarkMemberSnapshot ComputeMemberSnapshot(int level, int equipBracket, BenchmarkTierSpec tier, BenchmarkPartySlotTemplate slot, int outputGemGrade, int armorGemGrade, int gemCap, bool hasJingZhiEffect, int cultLevel, int cultCap, int schoolSkillLevel, IReadOnlyList<BenchmarkPetSnapshot> petMatrix, BenchmarkMountSnapshot? mountSnap = null)
        {
            // Computed once because later branches test it after exact role-string checks; a role
            // matching none of the named strings falls to each chain's final branch.
            var isMageRole = IsMageRole(slot.Role);
            // The post-natal breakdown reset comes with the first ascension (level 120).
            bool postNatalReset = ResolveCharacterAscensionFlags(level).IsLv120;
            // Race base values come first; the level is then added to each of the five stats on
            // top of the allocated share below.
            var (bConstitution, bMagic, bStrength, bStamina, bAgility) = GetRaceBaseStats(slot.Race);

            // Free points are five per level, plus a flat 105 when the ascension flag is set or 5
            // otherwise, plus the tier's per-level potential bonus. Example: level 100, flag false
            // and PotentialBonusMult 1.0 give 500 + 5 + 100 = 605 points.
            double regularStatBonus = (level * 5) + (postNatalReset ? 105 : 5) + (level * tier.PotentialBonusMult);
            // Each stat takes its allocation weight's share of those points, rounded half away
            // from zero: 605 points at weight 0.4 give 242. Each share is rounded on its own, so
            // the five shares need not add up exactly to the point total.
            int constitution = bConstitution + level + (int)Math.Round(regularStatBonus * slot.AllocWeights.Constitution, MidpointRounding.AwayFromZero);
            int magic = bMagic + level + (int)Math.Round(regularStatBonus * slot.AllocWeights.Magic, MidpointRounding.AwayFromZero);
            int strength = bStrength + level + (int)Math.Round(regularStatBonus * slot.AllocWeights.Strength, MidpointRounding.AwayFromZero);
            int stamina = bStamina + level + (int)Math.Round(regularStatBonus * slot.AllocWeights.Stamina, MidpointRounding.AwayFromZero);
            int agility = bAgility + level + (int)Math.Round(regularStatBonus * slot.AllocWeights.Agility, MidpointRounding.AwayFromZero);

            // ── 坐骑五维加成 ──
            if (mountSnap != null && mountSnap.Level > 0 && mountSnap.Goodwill > 0 && mountSnap.TotalGrowth > 0)
            {
                // Density grows with mount level and total growth: Level 50 with TotalGrowth 2.0
                // gives floor((5 + 3) × 2.0 × 0.8) = 12, and the other four stats then get
                // floor(12 × 0.25) = 3 each. The outer test already requires Level above zero.
                int mDensity = (int)Math.Floor((Math.Max(1, mountSnap.Level) / 10.0 + 3) * mountSnap.TotalGrowth * 0.8);
                int mSecondary = (int)Math.Floor(mDensity * 0.25);
                if (mDensity > 0)
                {
                    // Case order matters: phys_burst is tested before the mage guard, and
                    // seal_control is reached only for non-mage roles. Each branch gives the full
                    // density to one stat and the quarter share to the other four.
                    switch (slot.Role)
                    {
                        case "phys_burst": strength += mDensity; constitution += mSecondary; magic += mSecondary; stamina += mSecondary; agility += mSecondary; break;
                        case var r when isMageRole: magic += mDensity; constitution += mSecondary; strength += mSecondary; stamina += mSecondary; agility += mSecondary; break;
                        case "seal_control": agility += mDensity; constitution += mSecondary; magic += mSecondary; strength += mSecondary; stamina += mSecondary; break;
                        default: constitution += mDensity; magic += mSecondary; strength += mSecondary; stamina += mSecondary; agility += mSecondary; break;
                    }
                }
            }

            // Green bonuses come from the equipment bracket and tier and are routed by role below;
            // the same two values are stored unchanged in the snapshot.
            var (greenPrimaryBonus, greenSecondaryBonus) = ComputeLegalDoublePlusTotal(equipBracket, tier);
            // 主/副绿字按角色定位直接加到对应维度
            int primaryGreenBonus = greenPrimaryBonus;
            int secondaryGreenBonus = greenSecondaryBonus;
            // Odd amounts are split with integer division so nothing is lost: for a mage a
            // secondary bonus of 7 gives 3 to constitution and 4 to stamina, and in the final
            // branch the larger half of the primary bonus goes to agility.
            if (slot.Role == "phys_burst") { strength += primaryGreenBonus; stamina += secondaryGreenBonus; }
            else if (isMageRole) { magic += primaryGreenBonus; var z = secondaryGreenBonus / 2; constitution += z; stamina += secondaryGreenBonus - z; }
            else if (slot.Role == "healer_support") { constitution += primaryGreenBonus; agility += secondaryGreenBonus; }
            else if (slot.Role == "seal_control") { agility += primaryGreenBonus; stamina += secondaryGreenBonus; }
            else { var z = primaryGreenBonus / 2; constitution += z; agility += primaryGreenBonus - z; stamina += secondaryGreenBonus; }

            // 装备套装
            ApplySuitFiveStatBonus(level, tier.EquipSetPieces, slot.SuitEffectType, slot.SuitEffectName, ref constitution, ref magic, ref strength, ref stamina, ref agility);

            // Dodge and the speed base are read after the mount, green and suit steps, so changing
            // those steps moves them too. Speed weighs agility at 0.7 and constitution, stamina
            // and strength at 0.1 each.
            int dodge = agility + 10;
            double speedBase = agility * 0.7 + constitution * 0.1 + stamina * 0.1 + strength * 0.1;

            // 战力公式
            double defenseBase;
            double hitBase;
            double damageBase;
            double maxHpBase;
            double maxMpBase;
            double lingPowerBase;
            // Race selects the coefficients for defense, hit, damage, HP, MP and spell power; any
            // race other than the two listed uses the default set. These bases stay fractional
            // until the final values pass them through CeilToInt.
            switch (slot.Race)
            {
                case "魔":
                    defenseBase = stamina * 1.4;
                    hitBase = (strength * 2.31) + 30;
                    damageBase = (strength * 0.77) + 39;
                    maxHpBase = (constitution * 6) + 100;
                    maxMpBase = (magic * 2.5) + 80;
                    lingPowerBase = magic * 0.7 + constitution * 0.4 + stamina * 0.25 + strength * 0.3;
                    break;

                case "仙":
                    defenseBase = stamina * 1.6;
                    hitBase = (strength * 1.71) + 30;
                    damageBase = (strength * 0.57) + 39;
                    maxHpBase = (constitution * 4.5) + 100;
                    maxMpBase = (magic * 3.5) + 80;
                    lingPowerBase = magic * 0.7 + constitution * 0.3 + stamina * 0.4 + strength * 0.25;
                    break;

                default:
                    defenseBase = stamina * 1.5;
                    hitBase = (strength * 2.01) + 30;
                    damageBase = (strength * 0.67) + 39;
                    maxHpBase = (constitution * 5) + 100;
                    maxMpBase = (magic * 3.0) + 80;
                    lingPowerBase = magic * 0.7 + constitution * 0.25 + stamina * 0.3 + strength * 0.4;
                    break;
            }

            // ═══ 装备基础：满强化通道与普通通道两套系数 ═══
            bool preferReinforcedWeapon = string.Equals(tier.EquipChannel, "reinforced_max", StringComparison.OrdinalIgnoreCase)
                || (string.IsNullOrWhiteSpace(tier.EquipChannel) && tier.Score >= 70);
            // A positive BaselineEquipMult takes precedence; otherwise the base is
            // EquipQualityMult raised to at least 0.75.
            double equipBase = tier.BaselineEquipMult is double baselineMult && baselineMult > 0 ? baselineMult : Math.Max(0.75, tier.EquipQualityMult);
            // The quality-to-baseline ratio, floored at 0.25, is multiplied by a factor that grows
            // with quality above 0.78. Example: quality 1.0 and no baseline give ratio 1.0 and
            // 0.82 + 0.22 × 0.6 = 0.952; a baseline of 1.25 makes the ratio 0.8 and the result
            // 0.7616.
            double bracketNorm = Math.Max(0.25, tier.EquipQualityMult / equipBase) * (0.82 + Math.Max(0, tier.EquipQualityMult - 0.78) * 0.60);

            // Reinforced coefficients apply when EquipChannel is reinforced_max in any letter
            // case, or when the channel is blank and Score is at least 70; every other channel
            // uses the plain set. Each base is linear in the bracket, e.g. plain hit at bracket 10
            // is 3.5 × 10 + 8 = 43.
            double equipHitBase = preferReinforcedWeapon ? 5.5 * equipBracket + 17 : 3.5 * equipBracket + 8;
            double equipWeaponBase = preferReinforcedWeapon ? 4.5 * equipBracket + GemCoefMystery : 3.2 * equipBracket + 8;
            double equipDefenseBaseA = preferReinforcedWeapon ? 1.1 * equipBracket + 11 : 0.5 * equipBracket + 5;
            double equipMaxMpBase = preferReinforcedWeapon ? 1.8 * equipBracket + 8 : 1.0 * equipBracket + 5;
            double equipLingPowerBase = preferReinforcedWeapon ? 2.35 * equipBracket + 9 : 1.2 * equipBracket + 4;
            double equipDefenseBaseB = preferReinforcedWeapon ? 2.6 * equipBracket + 16 : 1.5 * equipBracket + 8;
            double equipDefenseBaseC = preferReinforcedWeapon ? 1.1 * equipBracket + 11 : 0.5 * equipBracket + 4;
            double equipMaxHpBase = preferReinforcedWeapon ? 4.8 * equipBracket + 17 : 2.0 * equipBracket + 9;
            double equipDefenseBaseD = preferReinforcedWeapon ? 1.1 * equipBracket + 11 : 0.5 * equipBracket + 5;
            double equipSpeedBase = preferReinforcedWeapon ? 0.8 * equipBracket + 8 : 0.3 * equipBracket + 5;

            // Math.Round without a mode rounds halves to even, so 2.5 becomes 2, unlike the
            // away-from-zero rounding of allocated stats. equipDamage starts equal to weapon
            // damage, and the gem step may raise the two separately.
            int weaponDamage = (int)Math.Round(equipWeaponBase * bracketNorm);
            int equipHit = (int)Math.Round(equipHitBase * bracketNorm);
            int equipDamage = weaponDamage;
            int equipMaxHp = (int)Math.Round(equipMaxHpBase * bracketNorm);
            int equipMaxMp = (int)Math.Round(equipMaxMpBase * bracketNorm);
            // The four defense bases are summed before normalizing, so defense is rounded once
            // rather than per piece.
            int equipDefense = (int)Math.Round((equipDefenseBaseA + equipDefenseBaseB + equipDefenseBaseC + equipDefenseBaseD) * bracketNorm);
            int equipLingPower = (int)Math.Round(equipLingPowerBase * bracketNorm);
            int equipSpeed = (int)Math.Round(equipSpeedBase * bracketNorm);
            // Magic defense reuses the spell-power base at 35 percent rather than a coefficient of
            // its own.
            int equipMagicDefense = (int)Math.Round(equipLingPowerBase * 0.35 * bracketNorm);

            // 宝石
            int gemDamage = CalcGemValue(GemCoefSun, outputGemGrade);
            int gemHit = CalcGemValue(GemCoefAgate, outputGemGrade);
            int gemLingPower = CalcGemValue(GemCoefSheli, outputGemGrade);
            int gemDefense = CalcGemValue(GemCoefMoon, armorGemGrade);
            int gemMaxHp = CalcGemValue(GemCoefRay, armorGemGrade);
            int gemSpeed = CalcGemValue(GemCoefBlack, armorGemGrade);
            int gemMagicDefense = CalcGemValue(GemCoefJade, armorGemGrade);

            // Gem routing differs by role. Only phys_burst gets hit gems, and it leaves weapon
            // damage without the damage gem. Only mage roles get spell-power and HP gems.
            // phys_burst and healer_support double the speed gem, while mage roles and the final
            // branch double the defense gem.
            if (slot.Role == "phys_burst")
            {
                equipDamage += gemDamage; equipHit += gemHit; equipDefense += gemDefense; equipSpeed += gemSpeed * 2; equipMagicDefense += gemMagicDefense;
            }
            else if (isMageRole)
            {
                weaponDamage += gemDamage; equipDamage += gemDamage; equipLingPower += gemLingPower; equipDefense += gemDefense * 2; equipMaxHp += gemMaxHp; equipSpeed += gemSpeed;
            }
            else if (slot.Role == "healer_support")
            {
                weaponDamage += gemDamage; equipDamage += gemDamage; equipDefense += gemDefense; equipSpeed += gemSpeed * 2; equipMagicDefense += gemMagicDefense;
            }
            else
            {
                weaponDamage += gemDamage; equipDamage += gemDamage; equipDefense += gemDefense * 2; equipSpeed += gemSpeed; equipMagicDefense += gemMagicDefense;
            }

            // ── 辅助技能 ──
            var (maxHpPctSkillLevel, maxMpPctSkillLevel, hpFlatSkillLevel, speedSkillLevel, _, _) = ResolveAssistSkillLevels(level, tier);
            // Flat HP is 15 per skill level and speed is 1.5 per level rounded down, so level 5
            // gives 7. The percentage levels take effect later in the final HP and MP formulas.
            int hpSkillBonus = hpFlatSkillLevel * 15;
            int speedSkillBonus = (int)Math.Floor(speedSkillLevel * 1.5);

            // 门派被动技能
            ComputeSchoolPassiveBonuses(slot.PassiveBonusSkills, schoolSkillLevel,
                out int schoolMaxHp, out int schoolMaxMp, out int schoolHit, out int schoolDamage,
                out int schoolDefense, out int schoolLingPower, out int schoolSpeed);

            // 灵石：60 级起生效
            int lsGrade = (level >= 60 ? tier.LingShiGrade : 0);
            // Below level 60 the grade is forced to 0, which zeroes every LingShi value here and
            // every grade-based rating in BuildExtendedStats. Extra lines are clamped to 0..4.
            int lsExtraLines = Math.Clamp(tier.LingShiExtraLines, 0, 4);
            int lingShiMaxHp = 0;
            // These defense and magic-defense defaults hold for every role with a positive grade;
            // healer_support replaces the defense value inside its branch.
            int lingShiDefense = lsGrade * 24;
            int lingShiDamage = 0;
            int lingShiMagicDamage = 0;
            int lingShiMagicDefense = lsGrade * 20;
            int lingShiSpeed = 0;
            if (lsGrade > 0)
            {
                if (slot.Role == "phys_burst")
                {
                    // Example for phys_burst at grade 3 with 2 extra lines: damage is 3 × (10 + 8)
                    // = 54 and speed is 24. HP stays 0 because that line needs at least 3 extra
                    // lines.
                    lingShiDamage = lsGrade * (10 + lsExtraLines * 4);
                    lingShiSpeed = lsGrade * 8;
                    lingShiMaxHp = lsExtraLines >= 3 ? lsGrade * 20 : 0;
                }
                else if (isMageRole)
                {
                    lingShiMagicDamage = lsGrade * (10 + lsExtraLines * 4);
                    lingShiSpeed = lsGrade * 6;
                    lingShiMaxHp = lsGrade * (12 + lsExtraLines * 14);
                }
                else if (slot.Role == "healer_support")
                {
                    lingShiSpeed = lsGrade * (12 + lsExtraLines * 3);
                    lingShiMaxHp = lsGrade * (32 + lsExtraLines * 30);
                    lingShiDefense = lsGrade * (24 + lsExtraLines * 8);
                }
                else if (slot.Role == "seal_control")
                {
                    lingShiSpeed = lsGrade * (16 + lsExtraLines * 6);
                    lingShiMaxHp = lsGrade * (18 + lsExtraLines * 16);
                }
                else
                {
                    lingShiSpeed = lsGrade * (14 + lsExtraLines * 4);
                    lingShiMaxHp = lsGrade * (22 + lsExtraLines * 20);
                }
            }

            // 中级灵石：60 级起生效；件数按 1-8 / 9-16 / 17-24 / 25-28 / 29-32 分档
            int zhongGrade = (level >= 60 ? tier.ZhongLingShiGrade : 0);
            if (zhongGrade > 0)
            {
                // Each grade counts as four pieces, and the piece count picks a bonus column:
                // grade 5 gives 20 pieces and column 2. Positive grades map only to columns 0..4,
                // which stay inside the five-element arrays.
                int pieces = zhongGrade * 4;
                int pieceBonusTier = pieces <= 8 ? 0 : pieces <= 16 ? 1 : pieces <= 24 ? 2 : pieces <= 28 ? 3 : 4;
                // A blank trait defaults to the speed trait. The HP trait is skipped for
                // phys_burst, and any unlisted trait adds nothing. Example: the speed trait at
                // grade 5 adds 4 × 5 + 21 = 41 speed.
                string zhongTrait = string.IsNullOrWhiteSpace(slot.ZhongLingShiTrait) ? "健步如飞" : slot.ZhongLingShiTrait!;
                if (zhongTrait == "健步如飞")
                    lingShiSpeed += 4 * zhongGrade + new[] { 7, 14, 21, 24, 28 }[pieceBonusTier];
                else if (zhongTrait == "气血方刚" && slot.Role != "phys_burst")
                    lingShiMaxHp += 4 * (zhongGrade * 7) + new[] { 56, 112, 168, 196, 224 }[pieceBonusTier];
                else if (zhongTrait == "通真达灵")
                    lingShiMagicDefense += 4 * (zhongGrade * 4) + new[] { 12, 24, 36, 48, 60 }[pieceBonusTier];
            }

            // 玉魄：60 级起可佩戴
            int yuPoMaxHp = 0, yuPoDefense = 0, yuPoMagicDefense = 0, yuPoDamage = 0, yuPoMagicDamage = 0, yuPoSpeed = 0;
            // These texts are what the snapshot reports when YuPo does not apply: one below level
            // 60 and another when the level allows it but the tier has none.
            string yuPoYin = level < 60 ? "未开放(<60级)" : "未佩戴";
            string yuPoYang = level < 60 ? "未开放(<60级)" : "未佩戴";
            if (level >= 60 && tier.HasYuPo)
            {
                // The value ratio is clamped to 0.4..1.0 and extra lines to 0..2. Every yang value
                // is multiplied by the line count, so zero lines make them all zero.
                double yv = Math.Clamp(tier.YuPoValueRatio, 0.4, 1.0);
                int yl = Math.Clamp(tier.YuPoExtraLines, 0, 2);
                // Example with ratio 0.8 and one line: yin 16 becomes 13, yang 10 becomes 8, yin
                // HP 112 becomes 90 and yang HP 70 becomes 56. A mage role then gets 13 + 8 = 21
                // magic damage and 90 + 56 = 146 HP.
                int ypYinDef = (int)Math.Round(16.0 * yv), ypYangDef = (int)Math.Round(10.0 * yv) * yl;
                int ypYinCrit = (int)Math.Round(12.0 * yv), ypYangInst = (int)Math.Round(8.0 * yv) * yl;
                int ypYinHp = (int)Math.Round(112.0 * yv), ypYangHpP = (int)Math.Round(70.0 * yv) * yl;
                int ypYinAtk = (int)Math.Round(32.0 * yv), ypYangPow = (int)Math.Round(GemCoefMystery * yv) * yl;
                // Each role keeps a different mix of these values and builds both description
                // strings from them. Mage and seal_control add a 70-based HP term that ignores
                // line count. The final branch takes the line-scaled yang HP, and phys_burst gets
                // HP only with two lines.
                if (slot.Role == "phys_burst")
                { yuPoDamage = ypYinDef + (int)Math.Round(10.0 * yv); yuPoDefense = ypYinAtk; yuPoMagicDefense = (int)Math.Round(GemCoefMystery * yv); yuPoMaxHp = yl >= 2 ? (int)Math.Round(70.0 * yv) : 0; yuPoYin = $"伤害+{yuPoDamage}/物暴/穿刺"; yuPoYang = $"防御+{yuPoDefense}/法防+{yuPoMagicDefense}/气血+{yuPoMaxHp}"; }
                else if (isMageRole)
                { yuPoMagicDamage = ypYinDef + ypYangDef; yuPoMaxHp = ypYinHp + (int)Math.Round(70.0 * yv); yuPoDefense = ypYangPow / 2; yuPoYin = $"法伤+{yuPoMagicDamage}/法暴/法结"; yuPoYang = $"气血+{yuPoMaxHp}/防御/法防"; }
                else if (slot.Role == "seal_control")
                { yuPoSpeed = ypYangInst + ypYinCrit; yuPoMaxHp = ypYinHp + (int)Math.Round(70.0 * yv); yuPoYin = $"封印/速度+{yuPoSpeed}"; yuPoYang = $"气血+{yuPoMaxHp}/防御/抗封"; }
                else
                { yuPoSpeed = ypYinCrit; yuPoMaxHp = ypYinHp + ypYangHpP; yuPoDefense = ypYinAtk / 2; yuPoYin = slot.Role == "healer_support" ? $"治疗/速度+{yuPoSpeed}" : $"速度+{yuPoSpeed}/治疗/固暴"; yuPoYang = $"气血+{yuPoMaxHp}/防御/法防"; }
            }

            // 构建扩展战斗属性
            var ext = BuildExtendedStats(slot, tier, weaponDamage, lsGrade, cultLevel);

            // 战力公式（终局裁决）
            int baseMaxHp = (int)Math.Floor((CeilToInt(maxHpBase) + hpSkillBonus) * (1.0 + maxHpPctSkillLevel * 0.01));
            // Base HP passes the race value through CeilToInt, adds flat skill HP, applies the
            // percentage skill and floors the result. Equipment, school, LingShi and YuPo HP are
            // added afterwards without the percentage, and the total is at least 200.
            int finalMaxHp = Math.Max(200, baseMaxHp + equipMaxHp + schoolMaxHp + lingShiMaxHp + yuPoMaxHp);

            // MP uses the opposite order: equipment and school MP are summed and floored at 120
            // first, then the percentage skill scales that whole total.
            int baseMaxMp = Math.Max(120, CeilToInt(maxMpBase) + equipMaxMp + schoolMaxMp);
            int finalMaxMp = (int)Math.Floor(baseMaxMp * (1.0 + maxMpPctSkillLevel * 0.01));

            int finalHit = Math.Max(50, CeilToInt(hitBase) + equipHit + schoolHit);
            // Damage also gets a third of equipment hit, rounded down, so 40 equipment hit adds
            // 13.
            int finalDamage = Math.Max(60, CeilToInt(damageBase) + equipDamage + (int)Math.Floor(equipHit / 3.0) + schoolDamage + lingShiDamage + yuPoDamage);
            int finalDefense = Math.Max(40, CeilToInt(defenseBase) + equipDefense + schoolDefense + lingShiDefense + yuPoDefense);
            int finalLingPower = Math.Max(30, CeilToInt(lingPowerBase) + equipLingPower + schoolLingPower);
            // Magic damage builds on final spell power plus a quarter of equipment and LingShi
            // physical damage, so raising weapon damage also raises magic damage.
            int finalMagicDamage = Math.Max(50, (int)Math.Floor(finalLingPower + lingShiMagicDamage + yuPoMagicDamage + (equipDamage + lingShiDamage) * 0.25));
            // Spell power feeds magic defense at 70 percent; flooring happens before LingShi and
            // YuPo magic defense are added.
            int finalMagicDefense = Math.Max(40, (int)Math.Floor(finalLingPower * 0.7 + equipMagicDefense) + lingShiMagicDefense + yuPoMagicDefense);
            int finalSpeed = Math.Max(30, CeilToInt(speedBase) + equipSpeed + schoolSpeed + speedSkillBonus + lingShiSpeed + yuPoSpeed);

            // 装备特效
            {
                // When ApplyLayer21EquipEffects is null, the effects apply from Score 86 up, the
                // same rule BuildExtendedStats uses. Each effect scales an already floored total
                // by 5 percent with half-to-even rounding, e.g. 3000 HP becomes 3150. The five
                // base stats are untouched.
                bool applyLayer21 = tier.ApplyLayer21EquipEffects ?? (tier.Score >= 86);
                if (applyLayer21)
                {
                    if (HasLayer21Effect(tier, "鲲鹏")) { finalMaxHp = (int)Math.Round(finalMaxHp * 1.05); }
                    if (HasLayer21Effect(tier, "琼玉")) { finalDefense = (int)Math.Round(finalDefense * 1.05); }
                    if (HasLayer21Effect(tier, "风华")) { finalMagicDefense = (int)Math.Round(finalMagicDefense * 1.05); }
                    if (HasLayer21Effect(tier, "凌波")) { finalSpeed = (int)Math.Round(finalSpeed * 1.05); }
                }
            }

            // MemberId is derived from tier score and slot index, e.g. score 80 and slot 2 give
            // 900008002. Tier and slot collections are copied with ToArray, so later changes to
            // those lists do not reach the snapshot. PetMatrix and ExtendedStats are stored as
            // passed.
            return new BenchmarkMemberSnapshot
            {
                MemberId = 900000000L + tier.Score * 100L + slot.SlotIndex,
                SlotIndex = slot.SlotIndex,
                Name = slot.DisplayNameZh,
                Level = level,
                School = slot.School,
                Race = slot.Race,
                Model = slot.Model,
                Gender = slot.Gender,
                Role = slot.Role,
                Constitution = constitution,
                Magic = magic,
                Strength = strength,
                Stamina = stamina,
                Agility = agility,
                MaxHp = finalMaxHp,
                MaxMp = finalMaxMp,
                Damage = finalDamage,
                Hit = finalHit,
                Defense = finalDefense,
                LingPower = finalLingPower,
                MagicDamage = finalMagicDamage,
                MagicDefense = finalMagicDefense,
                Speed = finalSpeed,
                AtbEffectiveRate = Math.Round(BattleAtbConfigLoader.ComputeEffectiveRate(finalSpeed, BattleAtbConfigLoader.ComputeSpeedAnchor(level), null), 1),
                Dodge = dodge,
                WeaponDamage = weaponDamage,
                AttackCultivation = cultLevel,
                MagicCultivation = cultLevel,
                PhysicalDefenseCultivation = cultLevel,
                MagicDefenseCultivation = cultLevel,
                CultivationCap = cultCap,
                GemGrade = outputGemGrade,
                ArmorGemGrade = armorGemGrade,
                GemCap = gemCap,
                EquipLevelBracket = equipBracket,
                HasJingZhiEffect = hasJingZhiEffect,
                GreenPrimaryBonus = primaryGreenBonus,
                GreenSecondaryBonus = secondaryGreenBonus,
                SchoolSkillLevel = schoolSkillLevel,
                SpecialEffects = tier.SpecialEffects.ToArray(),
                SuitEffectType = slot.SuitEffectType,
                SuitEffectName = slot.SuitEffectName,
                SuitPieces = tier.EquipSetPieces,
                ZhongLingShiTrait = slot.ZhongLingShiTrait,
                ZhongLingShiGrade = zhongGrade,
                YuPoYinDesc = yuPoYin,
                YuPoYangDesc = yuPoYang,
                SpecialSkills = ResolveSpecialSkillsForRole(slot.Role, tier.EquipSpecialSkillCount),
                CoreActiveSkills = slot.CoreActiveSkills.ToArray(),
                PassiveBonusSkills = slot.PassiveBonusSkills.ToArray(),
                ExtendedStats = ext,
                PetMatrix = petMatrix,
            };
        }

        /// <summary>
        /// Most ratings are LingShi grade times a per-role factor. ComputeMemberSnapshot passes
        /// grade 0 below level 60, so there only the 150-point layer-21 crit bonuses, weapon damage
        /// and cultivation can be non-zero.
        /// </summary>
        private static ExtendedCombatStatsDto BuildExtendedStats(
            BenchmarkPartySlotTemplate slot, BenchmarkTierSpec tier, int weaponDamage, int lsGrade, int cultLevel)
        {
            var isMageRole = IsMageRole(slot.Role);
            bool effEnabled = tier.ApplyLayer21EquipEffects ?? (tier.Score >= 86);
            // Role gates: phys_burst gets piercing, frenzy and physical crit; mage roles get spell
            // crit and spell damage; healer_support and seal_control get block; fixed_support gets
            // fixed damage. Anti-crit and seal resist apply to every role. Example: a grade 3
            // phys_burst gets 36 piercing and 42 physical crit, plus 150 with 狂暴.
            int 狂暴Bonus = effEnabled && slot.Role == "phys_burst" && HasLayer21Effect(tier, "狂暴") ? 150 : 0;
            int lingshuangBonus = effEnabled && isMageRole && HasLayer21Effect(tier, "灼华") ? 150 : 0;
            return new ExtendedCombatStatsDto
            {
                PiercingLevel = slot.Role == "phys_burst" ? lsGrade * 12 : 0,
                FrenzyLevel = slot.Role == "phys_burst" ? lsGrade * 6 : 0,
                PhysicalCritLevel = (slot.Role == "phys_burst" ? lsGrade * 14 : 0) + 狂暴Bonus,
                SpellCritLevel = (isMageRole ? lsGrade * 14 : 0) + lingshuangBonus,
                AntiPhysicalCritLevel = lsGrade * 6,
                AntiMagicCritLevel = lsGrade * 6,
                BlockValue = (slot.Role == "healer_support" || slot.Role == "seal_control") ? lsGrade * 16 : 0,
                FixedDamage = slot.Role == "fixed_support" ? lsGrade * 18 : 0,
                SpellDamageResult = isMageRole ? lsGrade * 8 : 0,
                SealHitLevel = slot.Role == "seal_control" ? lsGrade * 16 : 0,
                SealResistLevel = lsGrade * 8,
                HealingPower = slot.Role == "healer_support" ? lsGrade * 18 : 0,
                HpRecoverEffect = slot.Role == "healer_support" ? lsGrade * 10 : 0,
                WeaponDamage = weaponDamage,
                AttackCultivation = cultLevel,
                MagicCultivation = cultLevel,
                PhysicalDefenseCultivation = cultLevel,
                MagicDefenseCultivation = cultLevel,
            };
        }

        /// <summary>
        /// S0 = 主战；S1 = 备战；S2 = 隐攻奇袭或千速配速；S3 = 龟速血盾或法防配速。
        /// 每成员 1–4 只，slotIndex 0–3 依次为 S0～S3。
        /// </summary>
        private static IReadOnlyList<BenchmarkPetSnapshot> BuildPetMatrixForMember(
            int ownerLevel,
            BenchmarkTierSpec tier,
            string lineupKey,
            BenchmarkPartySlotTemplate slot,
            long ownerMemberId,
            int cultLevel,
            int gemGrade,
            int petsPerMember,
            IReadOnlyDictionary<(int MemberSlot, int PetSlot), ShenShouAssignment> shenShouPlan)
        {
            // One to four pets are built whatever petsPerMember says, in slot order starting from
            // S0.
            var n = Math.Clamp(petsPerMember, 1, 4);
            string s0Archetype = ResolveSlotS0Archetype(slot);
            var list = new List<BenchmarkPetSnapshot>(n);
            for (var petSlot = 0; petSlot < n; petSlot++)
            {
                string tac, posLabel;
                switch (petSlot)
                {
                    case 0: tac = s0Archetype; posLabel = "S0_主战"; break;
                    // S1 complements S0. A speed_shield or turtle_wall S0 gets a bruiser matching
                    // the pet role's mage or physical type, a mage S0 gets phys_bruiser, and any
                    // other S0 gets mage_burst.
                    case 1: tac = s0Archetype is "speed_shield" or "turtle_wall" ? (IsMagePetRole(slot.PetRole) ? "mage_bruiser" : "phys_bruiser")
                            : s0Archetype is "mage_burst" or "mage_bruiser" ? "phys_bruiser" : "mage_burst"; posLabel = "S1_备战"; break;
                    // S2 and S3 default to speed_shield and turtle_wall; when S0 already holds
                    // that archetype they take phys_stealth and speed_shield instead.
                    case 2: tac = s0Archetype == "speed_shield" ? "phys_stealth" : "speed_shield"; posLabel = "S2_隐攻奇袭"; break;
                    default: tac = s0Archetype == "turtle_wall" ? "speed_shield" : "turtle_wall"; posLabel = "S3_龟速血盾"; break;
                }
                // A slot missing from the plan leaves the assignment null, giving star level 0,
                // form none and the computed archetype; a plan entry with a non-blank archetype
                // replaces it.
                shenShouPlan.TryGetValue((slot.SlotIndex, petSlot), out var shenShou);
                int starLevel = shenShou?.StarLevel ?? 0;
                string form = shenShou != null ? shenShou.Form : "none";
                string appliedTactic = !string.IsNullOrWhiteSpace(shenShou?.TacticalArchetype) ? shenShou!.TacticalArchetype : tac;
                // 槽 2 / 槽 3 的名称随最终战术原型调整
                if (petSlot == 2 && appliedTactic == "phys_stealth") posLabel = "S2_隐攻奇袭"; else if (petSlot == 2) posLabel = "S2_千速配速";
                else if (petSlot == 3 && appliedTactic == "speed_shield") posLabel = "S3_法防配速"; else if (petSlot == 3) posLabel = "S3_龟速血盾";
                // The S2 and S3 labels set in the switch are replaced by the lines above according
                // to the archetype finally applied. Only S0 is marked active.
                list.Add(ComputePetSnapshot(ownerLevel, tier, lineupKey, slot, ownerMemberId, cultLevel, gemGrade, petSlot, posLabel, isActive: petSlot == 0, appliedTactic, starLevel, form, shenShou?.Model));
            }
            return list;
        }

        private static BenchmarkMountSnapshot BuildMountSnapshotForMember(int ownerLevel, BenchmarkTierSpec tier, BenchmarkPartySlotTemplate slot, long ownerMemberId, double totalGrowth, double innerPillMult)
        {
            // A tier without positive initial growth yields an empty mount with shape 0, level 0
            // and zero goodwill and satiety; zero level or goodwill is enough to skip the mount
            // bonus in ComputeMemberSnapshot. Growth, inner-pill and ornament values are still
            // copied from the inputs.
            bool hasMount = tier.MountInitialGrowth > 0;

            // Race-based mount image mapping: 仙 → 云魅仙鹿, 人 → 汗血宝马, 魔 → 披甲战狼
            int shapeId = slot.Race switch
            {
                "仙" => 502,
                "人" => 504,
                "魔" => 506,
                _ => 500,
            };
            // The name follows the shape id, so the fallback shape 500 gets the fallback name.
            var mountName = shapeId switch { 502 => "云魅仙鹿", 504 => "汗血宝马", 506 => "披甲战狼", _ => "宝贝葫芦" };

            // Mount level is the owner's level plus 15, capped at 150; it serves as the ceiling
            // for the shown level below.
            var mountLevel = Math.Clamp(ownerLevel + 15, 0, 150);
            // The shown level is the owner's level raised to at least 50, then capped by mount
            // level. Example: owner 40 shows 50, owner 30 shows 45 and owner 145 shows 145. Skill
            // unlocks follow it: below 65 one skill, below 100 two, otherwise three, or five when
            // Score is at least 80.
            var displayMountLevel = hasMount ? Math.Clamp(Math.Max(50, ownerLevel), 0, mountLevel) : 0;
            // 坐骑技能按显示等级门槛解锁
            var mountSkills = !hasMount ? Array.Empty<string>()
                : displayMountLevel < 65 ? new[] { "动如脱兔" }
                : displayMountLevel < 100 ? new[] { "动如脱兔", "金刚护身" }
                : (tier.Score >= 80 ? new[] { "动如脱兔", "金刚护身", "如虎添翼", "凤鸣朝阳", "龙马凌风" } : new[] { "动如脱兔", "金刚护身", "如虎添翼" });

            return new BenchmarkMountSnapshot
            {
                OwnerMemberId = ownerMemberId,
                ShapeId = hasMount ? shapeId : 0,
                Name = hasMount ? mountName : "未装配坐骑",
                Race = hasMount ? slot.Race : "无",
                Level = displayMountLevel,
                InitialGrowth = tier.MountInitialGrowth,
                PostNatalGrowth = tier.MountPostNatalGrowth,
                TotalGrowth = totalGrowth,
                InnerPillMultiplier = innerPillMult,
                Goodwill = hasMount ? 100 : 0,
                Satiety = hasMount ? 100 : 0,
                OrnamentRealm = tier.MountOrnamentRealm,
                Skills = mountSkills,
            };
        }
    }
}
