/*
 * Builds a benchmark party snapshot for a requested level, a tier key and an optional lineup key.
 * It first settles the inputs: the level is clamped, the tier is looked up, the lineup is chosen,
 * and the slots are ordered. It then derives the values the whole party shares, such as gem
 * grades, cultivation, skill level, pet count and the shen-shou grant plan. Each slot is walked in
 * order to build its pets, its mount and then its member snapshot. Finally the parts are summed
 * into party totals and a Chinese summary line, and everything is packed into one
 * BenchmarkPartySnapshot.
 */
using System.Linq;

namespace Lordemex.SharedLogic.DirectorBenchmark
{
    public sealed partial class BenchmarkProfilesConfigDomain : global::Lordemex.SharedLogic.Interoperability.IVersionedConfigDomain
    {
        /// <summary>
        /// Returns a hard-coded default lineup under DefaultLineupKey, with its display texts and
        /// two shen-shou dispatch queues. It is reached only when the bundle defines no lineups at
        /// all. The given slots list is assigned by reference, so the returned lineup and the
        /// bundle share the same list.
        /// </summary>
        private static global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkLineupSpec BuildFallbackL01FromSlots(global::System.Collections.Generic.List<global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkPartySlotTemplate> slots)
        {
            return new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkLineupSpec
            {
                LineupKey = DefaultLineupKey,
                LabelZh = "L01·全能万金油国家队",
                DescriptionZh = "五庄观+化生寺+凌波城+神木林+方寸山，封辅双核兼顾点杀面伤的全能PVE标准国家队。",
                FormationZh = "风扬阵",
                TacticalTagsZh = new global::System.Collections.Generic.List<string> { "均衡", "全能", "封辅双核" },
                LowTierShenShouQueue = new global::System.Collections.Generic.List<global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry>
                {
                    // The low-tier queue holds nine entries with priorities 1 to 9, each naming a
                    // slot index from 0 to 4 and a sub-slot of 0 or 1. Slot 4 appears here only
                    // with sub-slot 1.
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 1, SlotIndex = 2, SubSlotIndex = 0, Model = "超级灵鹿", Form = "physic", TacticalArchetype = "phys_bruiser" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 2, SlotIndex = 3, SubSlotIndex = 0, Model = "超级玉兔", Form = "magic", TacticalArchetype = "mage_bruiser" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 3, SlotIndex = 0, SubSlotIndex = 0, Model = "超级飞廉", Form = "physic", TacticalArchetype = "phys_bruiser" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 4, SlotIndex = 1, SubSlotIndex = 0, Model = "超级有熊", Form = "physic", TacticalArchetype = "phys_bruiser" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 5, SlotIndex = 2, SubSlotIndex = 1, Model = "超级土地公公", Form = "magic", TacticalArchetype = "mage_burst" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 6, SlotIndex = 0, SubSlotIndex = 1, Model = "超级神狗", Form = "physic", TacticalArchetype = "phys_bruiser" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 7, SlotIndex = 3, SubSlotIndex = 1, Model = "超级猪小戒", Form = "magic", TacticalArchetype = "mage_burst" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 8, SlotIndex = 1, SubSlotIndex = 1, Model = "超级海豚", Form = "physic", TacticalArchetype = "phys_violent" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 9, SlotIndex = 4, SubSlotIndex = 1, Model = "超级青鸾", Form = "physic", TacticalArchetype = "phys_bruiser" }
                },
                HighTierShenShouQueue = new global::System.Collections.Generic.List<global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry>
                {
                    // The high-tier queue holds ten entries with priorities 1 to 10. Together they
                    // cover every pair of slot 0 to 4 with sub-slot 0 and 1 exactly once.
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 1, SlotIndex = 2, SubSlotIndex = 0, Model = "超级鲲鹏", Form = "physic", TacticalArchetype = "phys_bruiser" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 2, SlotIndex = 4, SubSlotIndex = 0, Model = "超级神马", Form = "physic", TacticalArchetype = "speed_shield" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 3, SlotIndex = 3, SubSlotIndex = 0, Model = "超级红孩儿", Form = "magic", TacticalArchetype = "mage_bruiser" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 4, SlotIndex = 0, SubSlotIndex = 0, Model = "超级神牛", Form = "physic", TacticalArchetype = "phys_bruiser" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 5, SlotIndex = 1, SubSlotIndex = 0, Model = "超级神柚", Form = "physic", TacticalArchetype = "phys_bruiser" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 6, SlotIndex = 2, SubSlotIndex = 1, Model = "超级小白龙", Form = "magic", TacticalArchetype = "mage_burst" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 7, SlotIndex = 3, SubSlotIndex = 1, Model = "超级飞廉", Form = "physic", TacticalArchetype = "phys_bruiser" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 8, SlotIndex = 0, SubSlotIndex = 1, Model = "超级六耳猕猴", Form = "magic", TacticalArchetype = "mage_burst" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 9, SlotIndex = 4, SubSlotIndex = 1, Model = "超级灵鹿", Form = "physic", TacticalArchetype = "phys_bruiser" },
                    new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkShenShouDispatchEntry { Priority = 10, SlotIndex = 1, SubSlotIndex = 1, Model = "超级飞天", Form = "magic", TacticalArchetype = "mage_bruiser" }
                },
                PartySlots = slots
            };
        }

        /// <summary>
        /// Core of the snapshot computation. Its result depends only on the bundle and its
        /// arguments, since each member's seed is fixed rather than random. An unknown tier throws,
        /// while an unknown or null lineup key falls back instead of failing.
        /// </summary>
        private static global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkPartySnapshot ComputePartySnapshotCore(
            global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkProfilesBundle bundle,
            int level,
            string tierKey,
            string? lineupKey = null)
        {
            // Every later calculation uses this clamped level, for example 250 becomes 200 and 0
            // becomes 1. The bracket is only reported in the output.
            var requested = global::System.Math.Clamp(level, 1, 200);
            var bracket = ResolveBracketLevel(bundle, requested);
            var normalizedTier = NormalizeTierKey(tierKey);
            var normalizedLineupKey = NormalizeLineupKey(lineupKey);
            // The lookup uses the normalized key, but the exception message quotes the caller's
            // original tierKey.
            var tier = FindTier(bundle, normalizedTier)
                       ?? throw new global::System.ArgumentException($"未找到标准练度档位: {tierKey}", nameof(tierKey));

            // Lineups are chosen in this order: a case-insensitive key match first, then the
            // bundle's first lineup, then the built-in default made from the bundle's slots.
            var lineup = bundle.Lineups.FirstOrDefault(l => string.Equals(l.LineupKey, normalizedLineupKey, global::System.StringComparison.OrdinalIgnoreCase))
                         ?? (bundle.Lineups.Count > 0 ? bundle.Lineups[0] : BuildFallbackL01FromSlots(bundle.PartySlots));
            // A lineup with no slots borrows the bundle's slots. Sorting into a new list fixes
            // member order by SlotIndex whatever the config order is.
            var slots = (lineup.PartySlots.Count > 0 ? lineup.PartySlots : bundle.PartySlots)
                .OrderBy(s => s.SlotIndex)
                .ToList();
            var gemCap = ResolveGemCapLocked(bundle, requested);
            var equipBracket = ResolveEquipBracketForTier(requested, tier);
            var (gemGrade, armorGemGrade, defaultGemGrade) = ComputeGemGrades(requested, gemCap, equipBracket, tier);
            var (cultivationLevel, cultivationCap, memberCultivationLevel, memberCultivationCap) = ResolveCultivationLevels(requested, tier);
            // Skill level is the level plus the tier delta, kept between 1 and 185. For example,
            // 180 + 10 gives 185, and 5 - 10 gives 1.
            var schoolSkillLevel = global::System.Math.Clamp(requested + tier.SkillLevelDelta, 1, 185);
            var targetPetCount = ResolveTargetPetCountPerMember(requested, tier.Score);
            // The grant plan is computed once for the whole party, before the loop, and the same
            // plan is handed to each member's pet build.
            var shenShouGrantPlan = BuildShenShouGrantPlan(requested, tier.Score, lineup, slots, targetPetCount);
            var targetPetSkillSlots = ResolveTargetPetSkillSlots(requested, tier.Score, 0);

            var members = new global::System.Collections.Generic.List<global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkMemberSnapshot>(slots.Count);
            var primaryPets = new global::System.Collections.Generic.List<global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkPetSnapshot>(slots.Count);
            var allPets = new global::System.Collections.Generic.List<global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkPetSnapshot>(slots.Count * targetPetCount);
            var mounts = new global::System.Collections.Generic.List<global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkMountSnapshot>(slots.Count);
            // Mount growth is initial plus post-natal growth, rounded to two places, for example
            // 1.2 + 0.35 = 1.55. A tier with no positive initial growth reports 0.
            var tierMountInitial = tier.MountInitialGrowth > 0d
                ? global::System.Math.Round(tier.MountInitialGrowth + tier.MountPostNatalGrowth, 2)
                : 0d;
            // The multiplier is 1 + 2 × post-natal growth, with that growth clamped to 0..1. For
            // example, 0.35 gives 1.7 and 1.5 gives 3.0. It stays at 1 when initial growth is not
            // positive.
            var tierInnerMultiplier = tier.MountInitialGrowth > 0d
                ? global::System.Math.Round(1d + 2d * global::System.Math.Clamp(tier.MountPostNatalGrowth, 0d, 1d), 2)
                : 1d;

            foreach (var slot in slots)
            {
                // The seed is deterministic, for example score 3 and slot 2 give 900000302. It is
                // shared by the slot's pets and mount. Long arithmetic keeps score × 100 from
                // overflowing an int.
                var memberSeed = 900000000L + (long)tier.Score * 100L + slot.SlotIndex;
                var currentMemberPets = BuildPetMatrixForMember(
                    requested,
                    tier,
                    lineup.LineupKey,
                    slot,
                    memberSeed,
                    memberCultivationLevel,
                    gemGrade,
                    targetPetCount,
                    shenShouGrantPlan);
                // Pets and mount are built before the member because ComputeMemberSnapshot takes
                // both as inputs.
                var currentMount = BuildMountSnapshotForMember(
                    requested,
                    tier,
                    slot,
                    memberSeed,
                    tierMountInitial,
                    tierInnerMultiplier);
                // One flag is passed down, and it is true if the tier has either of the two
                // gem-related effects.
                var member = ComputeMemberSnapshot(
                    requested,
                    equipBracket,
                    tier,
                    slot,
                    gemGrade,
                    armorGemGrade,
                    defaultGemGrade,
                    tier.HasJingZhiEffect || tier.HasNoLevelLimitEffect,
                    cultivationLevel,
                    cultivationCap,
                    schoolSkillLevel,
                    currentMemberPets,
                    currentMount);
                members.Add(member);
                // A member with no pets adds nothing to the pet lists, so primaryPets can be
                // shorter than members. The first pet built for each member counts as its primary
                // pet.
                if (currentMemberPets.Count > 0)
                {
                    primaryPets.Add(currentMemberPets[0]);
                    allPets.AddRange(currentMemberPets);
                }
                mounts.Add(currentMount);
            }

            // Party totals count members plus only their primary pets. The extra pets in allPets
            // are not added.
            var totalPartyHp = members.Sum(m => m.MaxHp) + primaryPets.Sum(p => p.MaxHp);
            var totalPartyMp = members.Sum(m => m.MaxMp) + primaryPets.Sum(p => p.MaxMp);
            var totalPartyDamage = members.Sum(m => m.Damage) + primaryPets.Sum(p => p.Damage);
            var totalPartyMagicDamage = members.Sum(m => m.MagicDamage) + primaryPets.Sum(p => p.MagicDamage);
            var totalPartyDefense = members.Sum(m => m.Defense) + primaryPets.Sum(p => p.Defense);
            // The guard matters because Average throws on an empty sequence. Math.Round here
            // rounds midpoints to even, so 100.5 gives 100.
            var avgMemberSpeed = members.Count > 0 ? (int)global::System.Math.Round(members.Average(m => m.Speed)) : 0;
            // The ATB anchor comes from the clamped level, not from the members' speeds.
            var atbAnchor = global::Lordemex.SharedLogic.BattleProcess.Config.BattleAtbConfigLoader.ComputeSpeedAnchor(requested);
            var avgMemberAtbRate = members.Count > 0
                ? global::System.Math.Round(members.Average(m => m.AtbEffectiveRate), 1)
                : 0d;

            // With the no-level-limit effect the cap is left out of the text. Otherwise it shows
            // both grades and the cap.
            var effectDesc = !tier.HasNoLevelLimitEffect
                ? $"{gemGrade}/{armorGemGrade}锻(上限{defaultGemGrade})"
                : $"无级别{gemGrade}/{armorGemGrade}锻";
            // Up to three distinct suit names are listed, taken in slot order and joined with "/".
            // A tier with no set pieces gets the no-set label instead.
            var setNameSummary = tier.EquipSetPieces <= 0
                ? "无套装"
                : $"{tier.EquipSetPieces}件套({string.Join("/", slots.Select(s => s.SuitEffectName).Distinct().Take(3))}等)";
            // Both jewelry grades and the yu-po count are 0 below level 60. At level 60 and above,
            // the yu-po count is 2 when the tier has yu-po.
            var lingShiLine = requested >= 60
                ? tier.LingShiGrade
                : 0;
            var zhongLingShiLine = requested >= 60
                ? tier.ZhongLingShiGrade
                : 0;
            var yuPoLine = requested >= 60 && tier.HasYuPo
                ? 2
                : 0;
            var jewelSummary = requested < 60
                ? "灵饰未开(<60级)"
                : $"灵饰{lingShiLine}段/钟灵{zhongLingShiLine}级";

            var shenShouCount = shenShouGrantPlan.Count;
            // This is guarded because Max throws on an empty plan. With no shen-shou the star is
            // 0, so the star hint below stays empty.
            var maxShenShouStar = shenShouGrantPlan.Values.Count > 0 ? shenShouGrantPlan.Values.Max(x => x.StarLevel) : 0;
            var shenShouStarHint = maxShenShouStar > 0 ? $"({maxShenShouStar}★)" : string.Empty;
            // The pet summary line is reused twice: once in the summary and once in PetSkillTier.
            var petUnitSummary = $"每人{targetPetCount}宠·共{allPets.Count}宠·神兽{shenShouCount}只{shenShouStarHint}/主战{targetPetSkillSlots}技";
            var summary =
                $"{requested}级[{tier.LabelZh}×{lineup.LabelZh}]：穿戴{equipBracket}级装，5人5宠总血 {totalPartyHp}，物伤 {totalPartyDamage}，法伤 {totalPartyMagicDamage}，"
                + $"物防 {totalPartyDefense}，均速 {avgMemberSpeed}，{effectDesc}，人修{cultivationLevel}/{cultivationCap}·宠修{memberCultivationLevel}/{memberCultivationCap}，"
                + $"{jewelSummary}/{setNameSummary}，坐骑{tierMountInitial:0.00}({tierInnerMultiplier:0.0}x)，{petUnitSummary}。";

            // GemCap takes defaultGemGrade. SpecialEffects is copied by ToArray, so the snapshot
            // does not hold the tier's own collection. The member, pet and mount lists are passed
            // as built.
            return new global::Lordemex.SharedLogic.DirectorBenchmark.BenchmarkPartySnapshot
            {
                LineupKey = lineup.LineupKey,
                LineupLabelZh = lineup.LabelZh,
                LineupDescriptionZh = lineup.DescriptionZh,
                FormationZh = lineup.FormationZh,
                RequestedLevel = requested,
                BracketLevel = bracket,
                EquipLevelBracket = equipBracket,
                TierKey = tier.TierKey,
                TierLabelZh = tier.LabelZh,
                TierScore = tier.Score,
                EquipQualityMult = tier.EquipQualityMult,
                GemGrade = gemGrade,
                ArmorGemGrade = armorGemGrade,
                GemCap = defaultGemGrade,
                LingShiGrade = lingShiLine,
                ZhongLingShiGrade = zhongLingShiLine,
                YuPoEquippedCount = yuPoLine,
                MountGrowth = tierMountInitial,
                InnerPillMultiplier = tierInnerMultiplier,
                EquipSetNameSummary = setNameSummary,
                CultivationLevel = cultivationLevel,
                CultivationCap = cultivationCap,
                SchoolSkillLevel = schoolSkillLevel,
                PetSkillTier = $"{petUnitSummary}({tier.PetSkillTier})",
                PetSkillCount = targetPetSkillSlots,
                PetsPerMember = targetPetCount,
                ShenShouCount = shenShouCount,
                MaxShenShouStar = maxShenShouStar,
                SpecialEffects = tier.SpecialEffects.ToArray(),
                Members = members,
                Pets = primaryPets,
                AllPets = allPets,
                Mounts = mounts,
                TotalPartyHp = totalPartyHp,
                TotalPartyMp = totalPartyMp,
                TotalPartyDamage = totalPartyDamage,
                TotalPartyMagicDamage = totalPartyMagicDamage,
                TotalPartyDefense = totalPartyDefense,
                AvgMemberSpeed = avgMemberSpeed,
                AtbSpeedAnchor = atbAnchor,
                AvgMemberAtbRate = avgMemberAtbRate,
                SummaryZh = summary
            };
        }
    }
}
