/*
 * Turns an encounter definition and a lineup template into one stat snapshot per active monster
 * slot for a given party. ComputeLineupSnapshots resolves a single level with
 * ResolveEncounterLevel and picks slots with SelectActiveSlotsForPartySize. It then draws a unit
 * for each slot with ResolveSlotCandidate and hands it to ComputeSingleSlot, which multiplies
 * archetype curve stats by unit, slot, party, difficulty and global factors through ScaleStat.
 * GenerateMultiLevelPreview repeats this at a set of fixed levels and summarizes the ATB speed
 * spread, and ToPartyBattleEnemyDtos maps snapshots onto battle enemy DTOs. Every method is static
 * and shares no mutable state, and randomness comes only from the caller's Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.BattleProcess.Config;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Battle.EncounterV2
{
    /// <summary>
    /// 百级遭遇 V2 六层导数引擎精算机。
    /// 无离散阈值跳变，层级叠乘：系统基座 -> 原型基座 -> 精英倍率 -> 道具调角 -> 全局旋钮 -> 伤害环比
    /// </summary>
    public static class EncounterSixLayerCalculator
    {
        /// <summary>
        /// 1. 解析遭遇点实际怪物等级
        /// </summary>
        public static int ResolveEncounterLevel(EncounterDefV2 encounter, IReadOnlyList<int> partyLevels, int? overrideLevel = null)
        {
            // A positive override wins over every scaling mode and is only clamped to 1..175.
            // Zero, negative or absent overrides fall through to the encounter rules.
            if (overrideLevel.HasValue && overrideLevel.Value > 0)
            {
                return Math.Clamp(overrideLevel.Value, 1, 175);
            }

            // Non-positive bounds count as unset: MinLevel becomes 1 and MaxLevel becomes 175.
            int minL = Math.Clamp(encounter.MinLevel > 0 ? encounter.MinLevel : 1, 1, 175);
            // maxL uses minL as its lower clamp so the range can never invert. For example,
            // MinLevel 80 with MaxLevel 50 gives the range 80..80.
            int maxL = Math.Clamp(encounter.MaxLevel > 0 ? encounter.MaxLevel : 175, minL, 175);

            if (encounter.ScalingMode == EncounterLevelScalingMode.FixedMap)
            {
                // FixedMap ignores both the party and the min/max range and applies only the
                // 1..175 clamp, using 69 when FixedLevel is unset.
                return Math.Clamp(encounter.FixedLevel > 0 ? encounter.FixedLevel : 69, 1, 175);
            }

            if (partyLevels == null || partyLevels.Count == 0)
            {
                // With no party levels, the fixed level (or 69) is used, but unlike FixedMap it is
                // clamped into the encounter's own range.
                return Math.Clamp(encounter.FixedLevel > 0 ? encounter.FixedLevel : 69, minL, maxL);
            }

            // TeamMax takes the highest member level, while TierCapped and every other mode floor
            // the average. For example, levels 60, 61 and 65 average 62.0, which gives 62.
            int derived = encounter.ScalingMode switch
            {
                EncounterLevelScalingMode.TeamMax => partyLevels.Max(),
                EncounterLevelScalingMode.TierCapped => Math.Min((int)Math.Floor(partyLevels.Average()), maxL),
                _ => (int)Math.Floor(partyLevels.Average())
            };

            // Every derived level ends inside minL..maxL, so a party far above the range still
            // meets maxL.
            return Math.Clamp(derived, minL, maxL);
        }

        /// <summary>
        /// 2. 根据人数规则，筛选并截取激活样点槽位
        /// </summary>
        public static IReadOnlyList<EncounterLineupSlotV2> SelectActiveSlotsForPartySize(EncounterLineupTemplateV2 lineup, int partySize)
        {
            // Party size is clamped to 1..5, so 0 or negative sizes behave as solo and larger
            // groups behave as five.
            int clampedParty = Math.Clamp(partySize, 1, 5);
            var rule = lineup.PartySizeScaling ?? new PartySizeScalingRule();
            // The limit is BaseMinionSlotsAtSolo + (party - 1) * ExtraSlotsPerPlayer, clamped to
            // 1..10; base 2, extra 1 and party 4 give 5. Slots whose MinPartySize exceeds the
            // party are dropped. Bosses sort ahead of the rest so they survive the Take, and the
            // limit counts them too. The survivors are re-sorted by SlotIndex, so the output order
            // does not put bosses first.
            int minionLimit = Math.Clamp(rule.BaseMinionSlotsAtSolo + (clampedParty - 1) * rule.ExtraSlotsPerPlayer, 1, 10);

            // 筛选最小要求小于等于当前队伍大小的槽位
            // 区分 Boss 和随从，随从按 slotIndex 排序截取
            var available = lineup.Slots
                .Where(s => s.MinPartySize <= clampedParty)
                .OrderBy(s => s.Role == SlotRole.Boss ? 0 : 1)
                .ThenBy(s => s.SlotIndex)
                .Take(minionLimit)
                .OrderBy(s => s.SlotIndex)
                .ToList();

            return available;
        }

        /// <summary>
        /// 3. 在线极速计算遭遇组合的完整精算快照 (支持候选包抽奖)
        /// </summary>
        public static IReadOnlyList<EncounterSlotComputedSnapshot> ComputeLineupSnapshots(
            EncounterDefV2 encounter,
            EncounterLineupTemplateV2 lineup,
            IReadOnlyDictionary<string, UnitTemplateV2> unitTemplates,
            IReadOnlyList<int>? partyLevels = null,
            int partySize = 5,
            int ringStep = 1,
            GlobalEncounterOpsKnobs? opsKnobs = null,
            IReadOnlyDictionary<string, GambitProfile>? gambitProfiles = null,
            Random? rng = null,
            int? forceLevel = null,
            bool forceSpawnProtectedCandidate = false)
        {
            // Null knobs fall back to the shared Default instance, which has every multiplier at
            // 1.0 and a 0.05 protected-spawn chance.
            var knobs = opsKnobs ?? GlobalEncounterOpsKnobs.Default;
            int clampedParty = Math.Clamp(partySize, 1, 5);

            // 1. 解析等级
            int level = ResolveEncounterLevel(encounter, partyLevels, forceLevel);

            // The active slot list fixes both the count and the order of the returned snapshots.
            var activeSlots = SelectActiveSlotsForPartySize(lineup, clampedParty);

            // 2. 组队规模调角
            var rule = lineup.PartySizeScaling ?? new PartySizeScalingRule();
            // The HP bonus grows linearly per extra member and the Pct field is used as a
            // fraction. With 0.15 and five players, 1 + 4 * 0.15 = 1.6, and a solo party stays at
            // 1.0.
            double partyHpScale = 1.0 + Math.Max(0, clampedParty - 1) * rule.PerExtraPlayerHpBonusPct;
            // Damage scales the same way and later feeds both physical and magic damage. On the
            // next line, difficulty is floored at 0.1 and each ring step past the first adds
            // RingProgressBonusPerStep. DifficultyMultiplier 1.2 with ringStep 3 and bonus 0.1
            // gives 1.2 * (1 + 2 * 0.1) = 1.44.
            double partyDmgScale = 1.0 + Math.Max(0, clampedParty - 1) * rule.PerExtraPlayerDamageBonusPct;

            // 3. 难度 / 环步进乘数
            double difficultyAffixMult = Math.Max(0.1, encounter.DifficultyMultiplier) * (1.0 + Math.Max(0, ringStep - 1) * encounter.RingProgressBonusPerStep);

            // Level, party scales and difficulty are computed once and shared by every slot, so
            // all monsters in one lineup have the same level.
            var results = new List<EncounterSlotComputedSnapshot>(activeSlots.Count);

            foreach (var slot in activeSlots)
            {
                // The drawn candidate may bring its own role and display name. The slot's original
                // Role still decides the fallback archetype below.
                var (chosenId, chosenRole, chosenDisplayName) = ResolveSlotCandidate(slot, knobs, rng, forceSpawnProtectedCandidate);

                // 兜底：防止候选模板缺失
                if (!unitTemplates.TryGetValue(chosenId, out var unitTpl))
                {
                    // A missing template becomes a placeholder keyed by the chosen id. Its stats
                    // then come from the archetype curve for "blood_boss" or "high_phys", chosen
                    // by the slot's own role.
                    unitTpl = new UnitTemplateV2
                    {
                        UnitTemplateId = chosenId,
                        DisplayName = string.IsNullOrWhiteSpace(chosenDisplayName) ? chosenId : chosenDisplayName,
                        ArchetypeId = slot.Role == SlotRole.Boss ? "blood_boss" : "high_phys",
                    };
                }

                // Each slot is computed independently, so a failure in one template lookup affects
                // only its own placeholder.
                var snapshot = ComputeSingleSlot(slot, unitTpl, chosenRole, chosenDisplayName, level, partyHpScale, partyDmgScale, difficultyAffixMult, knobs, gambitProfiles);
                results.Add(snapshot);
            }

            // Snapshots keep the SlotIndex order from SelectActiveSlotsForPartySize.
            return results;
        }

        /// <summary>
        /// 4. 计算单独一个怪物槽位的快照属性
        /// </summary>
        public static EncounterSlotComputedSnapshot ComputeSingleSlot(
            EncounterLineupSlotV2 slot,
            UnitTemplateV2 unitTpl,
            SlotRole effectiveRole,
            string? displayNameOverride,
            int level,
            double partyHpScale,
            double partyDmgScale,
            double difficultyAffixMult,
            GlobalEncounterOpsKnobs knobs,
            IReadOnlyDictionary<string, GambitProfile>? gambitProfiles = null,
            DuguArchetypeDefinition? archetypeOverride = null)
        {
            // Layer 1 & 2: 系统基座 + 原型基座 (整数曲线)
            var basePoint = archetypeOverride != null
                ? DuguArchetypeStatCurve.Evaluate(archetypeOverride, level)
                : DuguArchetypeStatCurve.Evaluate(unitTpl.ArchetypeId, level);

            // Layer 3: 精英个体调角 (乘上存档系数)
            var unitMults = unitTpl.UnitMultipliers ?? StatMultiplierVector.Identity;
            // Missing unit or slot vectors fall back to StatMultiplierVector.Identity for that
            // layer.
            var slotMults = slot.SlotMultipliers ?? StatMultiplierVector.Identity;

            // Layer 4: 道具调角 (乘上槽位系数)
            // Layer 5: 全局旋钮 + Layer 6: 环步进伤害

            int finalHp = ScaleStat(basePoint.MaxHp, unitMults.HpMult, slotMults.HpMult, partyHpScale, difficultyAffixMult, knobs.GlobalMonsterHpMultiplier);
            // MP is scaled only by the unit and slot vectors; party, difficulty and global knobs
            // do not touch it.
            int finalMp = ScaleStat(basePoint.MaxMp, unitMults.MpMult, slotMults.MpMult, 1.0, 1.0, 1.0);
            // Physical and magic damage share partyDmgScale and the global damage knob.
            int finalPhysDmg = ScaleStat(basePoint.Damage, unitMults.DamageMult, slotMults.DamageMult, partyDmgScale, difficultyAffixMult, knobs.GlobalMonsterDamageMultiplier);
            // Both defenses skip party scaling but take difficulty and the global defense knob.
            int finalPhysDef = ScaleStat(basePoint.Defense, unitMults.DefenseMult, slotMults.DefenseMult, 1.0, difficultyAffixMult, knobs.GlobalMonsterDefenseMultiplier);
            int finalMagDmg = ScaleStat(basePoint.MagicDamage, unitMults.MagicDamageMult, slotMults.MagicDamageMult, partyDmgScale, difficultyAffixMult, knobs.GlobalMonsterDamageMultiplier);
            int finalMagDef = ScaleStat(basePoint.MagicDefense, unitMults.MagicDefenseMult, slotMults.MagicDefenseMult, 1.0, difficultyAffixMult, knobs.GlobalMonsterDefenseMultiplier);
            // Speed skips party and difficulty and takes only the global speed knob, so harder
            // rings do not make monsters act faster.
            int finalSpeed = ScaleStat(basePoint.Speed, unitMults.SpeedMult, slotMults.SpeedMult, 1.0, 1.0, knobs.GlobalMonsterSpeedMultiplier);

            // 命中与闪避精算
            int finalHit = Math.Max(1, (int)Math.Floor(finalPhysDmg * 1.1));
            // Dodge passes straight from the archetype curve with no scaling.
            int finalDodge = basePoint.Dodge;

            // ATB Anchor (锚定对齐 PartyBattle.cs)
            double atbAnchor = BattleAtbConfigLoader.ComputeSpeedAnchor(level);
            // The anchor depends only on level. The rate a unit at exactly anchor speed would get
            // serves only as the denominator below.
            double atbEffectiveRate = Math.Round(BattleAtbConfigLoader.ComputeEffectiveRate(atbAnchor, atbAnchor, cfg: null), 1);
            // This relative rate of the unit's own speed is what the snapshot stores as
            // AtbEffectiveRate.
            double atbRelativeRealSpeed = Math.Round(BattleAtbConfigLoader.ComputeEffectiveRate(finalSpeed, atbAnchor, cfg: null), 1);
            // The percent compares the unit's rate with the anchor rate; 12.0 against 10.0 gives
            // 120.0. A non-positive anchor rate reports 100.
            double atbRelativePct = atbEffectiveRate > 0.0 ? Math.Round((atbRelativeRealSpeed / atbEffectiveRate) * 100.0, 1) : 100.0;

            // 承伤系数
            double physTaken = slotMults.PhysDamageTakenMultOverride ?? unitMults.PhysDamageTakenMultOverride ?? basePoint.PhysDamageTakenMultiplier;
            // Damage-taken multipliers resolve the slot override first, then the unit override,
            // then the archetype value. The resist percent stored later is (1 - taken) * 100, so
            // 0.8 gives 20.0.
            double magTaken = slotMults.MagDamageTakenMultOverride ?? unitMults.MagDamageTakenMultOverride ?? basePoint.MagDamageTakenMultiplier;

            // 技能中文名解析
            var skillNames = unitTpl.SkillIds.Select(ResolveSkillChineseName).ToList();

            // 强谋中文解析
            string gambitSummary = unitTpl.GambitProfileId;
            // Without a matching profile, the summary is just the raw gambit profile id.
            if (gambitProfiles != null && gambitProfiles.TryGetValue(unitTpl.GambitProfileId, out var gp))
            {
                gambitSummary = $"{gp.DisplayName}（{gp.Description}）";
            }

            // Name priority runs from the candidate override to the slot override to the template
            // name. Blank or whitespace overrides are skipped.
            string finalDisplayName = !string.IsNullOrWhiteSpace(displayNameOverride)
                ? displayNameOverride
                : !string.IsNullOrWhiteSpace(slot.DisplayNameOverride)
                    ? slot.DisplayNameOverride
                    : unitTpl.DisplayName;

            // A boss role forces the boss variant label regardless of the template's Variant.
            // SkillIds is copied into a new list.
            return new EncounterSlotComputedSnapshot
            {
                SlotIndex = slot.SlotIndex,
                Role = effectiveRole,
                RoleLabelZh = FormatRoleLabelZh(effectiveRole),
                UnitTemplateId = unitTpl.UnitTemplateId,
                DisplayName = finalDisplayName,
                ModelId = unitTpl.ModelId,
                ArchetypeId = basePoint.ArchetypeId,
                ArchetypeNameZh = basePoint.DisplayName,
                Level = level,
                MaxHp = finalHp,
                MaxMp = finalMp,
                Damage = finalPhysDmg,
                Defense = finalPhysDef,
                MagicDamage = finalMagDmg,
                MagicDefense = finalMagDef,
                Speed = finalSpeed,
                AtbSpeedAnchor = atbAnchor,
                AtbEffectiveRate = atbRelativeRealSpeed,
                AtbRelativePct = atbRelativePct,
                Hit = finalHit,
                Dodge = finalDodge,
                FixedDamage = basePoint.FixedDamage,
                HealingPower = basePoint.HealingPower,
                SealHitLevel = basePoint.SealHitLevel,
                SealResistLevel = basePoint.SealResistLevel,
                PhysicalCritLevel = basePoint.PhysicalCritLevel,
                SpellCritLevel = basePoint.SpellCritLevel,
                AttackCultivation = basePoint.AttackCultivation,
                DefenseCultivation = basePoint.DefenseCultivation,
                MagicCultivation = basePoint.MagicCultivation,
                MagicDefenseCultivation = basePoint.MagicDefenseCultivation,
                PhysDamageTakenMultiplier = physTaken,
                MagDamageTakenMultiplier = magTaken,
                PhysResPct = Math.Round((1.0 - physTaken) * 100.0, 1),
                MagResPct = Math.Round((1.0 - magTaken) * 100.0, 1),
                SealResPct = basePoint.SealResPct,
                SkillIds = unitTpl.SkillIds.ToList(),
                SkillNamesZh = skillNames,
                GambitProfileId = unitTpl.GambitProfileId,
                GambitSummaryZh = gambitSummary,
                Catchable = unitTpl.Catchable,
                PetTemplateId = unitTpl.PetTemplateId,
                Element = unitTpl.Element,
                Variant = effectiveRole == SlotRole.Boss ? "头领" : unitTpl.Variant,
                IsMutated = unitTpl.IsMutated
            };
        }

        /// <summary>
        /// 标准预览等级：30 / 69 / 89 / 109 / 175（适用于全遭遇点）
        /// </summary>
        public static readonly int[] StandardPreviewLevels = { 30, 69, 89, 109, 175 };

        /// <summary>
        /// 5. 多等级预览矩阵生成器（30 / 69 / 89 / 109 / 175）
        /// </summary>
        public static IReadOnlyList<EncounterLevelPreviewDto> GenerateMultiLevelPreview(
            EncounterDefV2 encounter,
            EncounterLineupTemplateV2 lineup,
            IReadOnlyDictionary<string, UnitTemplateV2> unitTemplates,
            IReadOnlyDictionary<string, GambitProfile>? gambitProfiles = null,
            int[]? previewLevels = null,
            int partySize = 5,
            GlobalEncounterOpsKnobs? opsKnobs = null)
        {
            // A null or empty previewLevels array falls back to StandardPreviewLevels.
            int[] levels = previewLevels is { Length: > 0 } ? previewLevels : StandardPreviewLevels;

            var grid = new List<EncounterLevelPreviewDto>(levels.Length);

            foreach (var lvl in levels)
            {
                // forceLevel takes the override branch, so each preview level ignores the
                // encounter's min/max range and is clamped only to 1..175. With rng null, each
                // slot deterministically takes its heaviest candidate, and protected candidates
                // are not forced.
                var snaps = ComputeLineupSnapshots(
                    encounter,
                    lineup,
                    unitTemplates,
                    partyLevels: new[] { lvl },
                    partySize: partySize,
                    ringStep: 1,
                    opsKnobs: opsKnobs,
                    gambitProfiles: gambitProfiles,
                    rng: null,
                    forceLevel: lvl);

                // The anchor and mid rate are recomputed per level, matching what
                // ComputeSingleSlot uses for that level.
                double anchor = BattleAtbConfigLoader.ComputeSpeedAnchor(lvl);
                double midRate = Math.Round(BattleAtbConfigLoader.ComputeEffectiveRate(anchor, anchor, cfg: null), 1);

                // 计算本阵容内的最快和最慢实际速度行动轴
                double fastest = snaps.Count > 0 ? snaps.Max(x => x.AtbEffectiveRate) : midRate;
                double slowest = snaps.Count > 0 ? snaps.Min(x => x.AtbEffectiveRate) : midRate;
                // The spread is fastest / slowest relative rate; 15.0 / 10.0 gives 1.5. An empty
                // lineup uses midRate for both and reports 1.0. Ratios at or below 2.0 are flagged
                // healthy.
                double ratio = slowest > 0.0 ? Math.Round(fastest / slowest, 2) : 1.0;

                grid.Add(new EncounterLevelPreviewDto
                {
                    EncounterId = encounter.EncounterId,
                    DisplayName = encounter.DisplayName,
                    PreviewLevel = lvl,
                    PartySize = partySize,
                    FormationName = string.IsNullOrWhiteSpace(lineup.FormationName) ? "普通" : lineup.FormationName,
                    AtbSpeedAnchor = anchor,
                    AtbMidRate = midRate,
                    FastestAtbRate = fastest,
                    SlowestAtbRate = slowest,
                    AtbRateRatio = ratio,
                    IsAtbRatioHealthy = ratio <= 2.0,
                    Slots = snaps.ToList()
                });
            }

            return grid;
        }

        /// <summary>
        /// 6. 统一转换为和实战完全共享的战斗总线 DTO 清单
        /// </summary>
        public static List<PartyBattleEnemyDto> ToPartyBattleEnemyDtos(IReadOnlyList<EncounterSlotComputedSnapshot> snapshots, string formationName = "普通")
        {
            // Id takes the snapshot's SlotIndex, not the list position, so gaps in slot numbering
            // carry through.
            var list = new List<PartyBattleEnemyDto>(snapshots.Count);
            for (int i = 0; i < snapshots.Count; i++)
            {
                var s = snapshots[i];
                // Only the first entry carries the formation name and the others get an empty
                // string. Skills carry the resolved display names rather than the raw ids.
                list.Add(new PartyBattleEnemyDto
                {
                    Id = s.SlotIndex,
                    Name = s.DisplayName,
                    Model = s.ModelId,
                    Element = s.Element,
                    Level = s.Level,
                    Hp = s.MaxHp,
                    Mp = s.MaxMp,
                    Damage = s.Damage,
                    MagicDamage = s.MagicDamage,
                    Defense = s.Defense,
                    MagicDefense = s.MagicDefense,
                    Speed = s.Speed,
                    Hit = s.Hit,
                    Dodge = s.Dodge,
                    PhysicalCritLevel = s.PhysicalCritLevel,
                    MagicCritLevel = s.SpellCritLevel,
                    Skills = s.SkillNamesZh.ToList(),
                    Variant = s.Role == SlotRole.Boss ? "头领" : s.Variant,
                    Catchable = s.Catchable,
                    附加阵法 = i == 0 ? formationName : string.Empty,
                    物伤减少 = s.PhysDamageTakenMultiplier,
                    法伤减少 = s.MagDamageTakenMultiplier,
                    攻击修炼 = s.AttackCultivation,
                    防御修炼 = s.DefenseCultivation,
                    法术修炼 = s.MagicCultivation,
                    抗法修炼 = s.MagicDefenseCultivation,
                    固定伤害 = s.FixedDamage,
                    治疗能力 = s.HealingPower,
                    封印命中等级 = s.SealHitLevel,
                    抵抗封印等级 = s.SealResistLevel,
                    IsMutated = s.IsMutated
                });
            }

            return list;
        }

        /// <summary>
        /// 辅助解析：根据策划导出的数字 SkillId 或英文名，转为真正的原版中文真名
        /// </summary>
        public static string ResolveSkillChineseName(string rawSkillIdOrName)
        {
            // Null, empty or whitespace input yields an empty string, not null.
            if (string.IsNullOrWhiteSpace(rawSkillIdOrName))
            {
                return string.Empty;
            }

            string trimmed = rawSkillIdOrName.Trim();
            // Only input that parses as an integer is looked up; any other text is returned
            // trimmed.
            if (int.TryParse(trimmed, out int numericId))
            {
                // 1. 优先从官方 SkillIds.Name() 查真名
                string offName = SkillIds.Name(numericId);
                // A SkillIds.Name result that merely echoes the number's own digits is treated as
                // not found, so the catalog is tried next.
                if (!string.IsNullOrWhiteSpace(offName) && offName != numericId.ToString())
                {
                    return offName;
                }

                // 2. 否则查中文技能典 SkillCatalogTextRegistry
                if (SkillCatalogTextRegistry.TryGet(numericId, out var cat) && !string.IsNullOrWhiteSpace(cat.Name))
                {
                    return cat.Name;
                }
            }

            // Numeric ids unknown to both lookups come back as their trimmed digits.
            return trimmed;
        }

        /// <summary>
        /// 辅助格式化：角色类型的中文描述
        /// </summary>
        public static string FormatRoleLabelZh(SlotRole role)
        {
            // Any role not listed here, including ordinary minions, gets the generic follower
            // label.
            return role switch
            {
                SlotRole.Boss => "主怪首领",
                SlotRole.NeutralProtected => "中立保护(幼童)",
                SlotRole.SummonedAdd => "召唤护卫",
                SlotRole.BonusFragile => "奖励脆皮",
                _ => "普通随从"
            };
        }

        /// <summary>
        /// Returns the unit id, role and display name for one slot. A candidate's missing
        /// OverrideRole or DisplayNameOverride falls back to the slot's own value.
        /// </summary>
        private static (string ChosenId, SlotRole ChosenRole, string? ChosenDisplayName) ResolveSlotCandidate(
            EncounterLineupSlotV2 slot,
            GlobalEncounterOpsKnobs knobs,
            Random? rng,
            bool forceSpawnProtectedCandidate)
        {
            // A slot without candidates always spawns its own configured unit.
            if (slot.CandidatePool == null || slot.CandidatePool.Count == 0)
            {
                return (slot.UnitTemplateId, slot.Role, slot.DisplayNameOverride);
            }

            // 精算预览模式强制激活
            if (forceSpawnProtectedCandidate)
            {
                // GetValueOrDefault makes candidates with no OverrideRole compare as the enum's
                // default value. Only the first protected candidate in pool order is considered.
                var forcedProtected = slot.CandidatePool.FirstOrDefault(c => c.OverrideRole.GetValueOrDefault() == SlotRole.NeutralProtected);
                if (forcedProtected != null)
                {
                    return (forcedProtected.UnitTemplateId, forcedProtected.OverrideRole ?? SlotRole.NeutralProtected, forcedProtected.DisplayNameOverride ?? slot.DisplayNameOverride);
                }
            }

            // 在线确定性加权权重排序卫兵防护
            if (rng == null)
            {
                // Without rng the heaviest weight wins. OrderByDescending is stable, so ties go to
                // the earliest candidate, and a protected candidate can win here if it is
                // heaviest.
                var heaviest = slot.CandidatePool.OrderByDescending(c => c.Weight).First();
                return (heaviest.UnitTemplateId, heaviest.OverrideRole ?? slot.Role, heaviest.DisplayNameOverride ?? slot.DisplayNameOverride);
            }

            // 先单独跑芬妖幼雏概率判定
            var protectedCandidate = slot.CandidatePool.FirstOrDefault(c => c.OverrideRole.GetValueOrDefault() == SlotRole.NeutralProtected);
            if (protectedCandidate != null)
            {
                // The protected roll happens once per draw and is skipped when the chance is zero
                // or less; 0.05 hits about one draw in twenty.
                if (knobs.FengyaoChildSpawnChance > 0.0 && rng.NextDouble() < knobs.FengyaoChildSpawnChance)
                {
                    return (protectedCandidate.UnitTemplateId, SlotRole.NeutralProtected, protectedCandidate.DisplayNameOverride ?? slot.DisplayNameOverride);
                }

                // 如果没抽中幼儿，则正常在非保护角色中轮盘赌
                var normalPool = slot.CandidatePool.Where(c => c.OverrideRole.GetValueOrDefault() != SlotRole.NeutralProtected).ToList();
                if (normalPool.Count > 0)
                {
                    // Weights below 1 count as 1, so zero-weight candidates can still be picked.
                    // Weights 3, 0 and 2 total 6: r 0–2 picks the first, r 3 the second and r 4–5
                    // the third.
                    int totalW = normalPool.Sum(c => Math.Max(1, c.Weight));
                    // totalW is at least 1 here because normalPool is non-empty, so Next gets a
                    // valid bound.
                    int r = rng.Next(totalW);
                    int acc = 0;
                    foreach (var cand in normalPool)
                    {
                        acc += Math.Max(1, cand.Weight);
                        if (r < acc)
                        {
                            return (cand.UnitTemplateId, cand.OverrideRole ?? slot.Role, cand.DisplayNameOverride ?? slot.DisplayNameOverride);
                        }
                    }
                }
            }

            // 全局大轮盘权重抽取
            int totalWeight = slot.CandidatePool.Sum(c => Math.Max(1, c.Weight));
            // This draw runs when the pool has no protected candidate, or when every candidate is
            // protected and the roll missed. In the second case protected entries join the draw.
            // It uses the same minimum-1 weighting as above.
            int rand = rng.Next(Math.Max(1, totalWeight));
            int accum = 0;
            foreach (var cand in slot.CandidatePool)
            {
                accum += Math.Max(1, cand.Weight);
                if (rand < accum)
                {
                    return (cand.UnitTemplateId, cand.OverrideRole ?? slot.Role, cand.DisplayNameOverride ?? slot.DisplayNameOverride);
                }
            }

            return (slot.UnitTemplateId, slot.Role, slot.DisplayNameOverride);
        }

        /// <summary>
        /// The product of all factors is floored and then raised to at least 1. A zero base or a
        /// zero multiplier still yields 1.
        /// </summary>
        internal static int ScaleStat(int baseVal, double unitMult, double slotMult, double partyScale, double difficulty, double globalKnob)
            => Math.Max(1, (int)Math.Floor(baseVal * unitMult * slotMult * partyScale * difficulty * globalKnob));
    }
}
