/*
 * Turns a benchmark lineup and tier into concrete pet and equipment parameters: divine-beast
 * dispatch queues per party slot, pet skill-slot targets, aptitude and health tables by star
 * level, equipment brackets, gem grades, double-plus totals, and stat bonuses from suits and
 * school passives. All members are static and share no state, and each maps its inputs through
 * fixed tables and thresholds. ResolvePetAptitudesAndCaps picks a star level and delegates to
 * ResolvePetAptitudesAndCapsForStar. An equipment bracket is the common input for gem grades and
 * double-plus totals. ResolveMatrixPetModel combines the level-based model table with ShortRoleTag
 * labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.DirectorBenchmark;

public sealed partial class BenchmarkProfilesConfigDomain : IVersionedConfigDomain
{
    /// <summary>
    /// Builds the low-tier and high-tier dispatch queues. Each queue entry ties a party slot and
    /// sub-slot (0 or 1) to a model, a form and a tactical archetype, and carries a 1-based
    /// priority. When the lineup supplies both queues non-empty they are returned as they are.
    /// Otherwise both queues are generated from the party slots, and at the end each tier
    /// independently prefers the lineup's queue if that one is non-empty.
    /// </summary>
    private static (IReadOnlyList<BenchmarkShenShouDispatchEntry> LowTierQueue, IReadOnlyList<BenchmarkShenShouDispatchEntry> HighTierQueue) ResolveDispatchQueues(
        BenchmarkLineupSpec? lineup, IReadOnlyList<BenchmarkPartySlotTemplate> partySlots)
    {
        // The early return needs both queues. If only one is supplied, generation still runs, and
        // the final selection keeps the supplied queue and uses the generated one for the other
        // tier.
        if (lineup is not null && lineup.LowTierShenShouQueue.Count > 0 && lineup.HighTierShenShouQueue.Count > 0)
            return (lineup.LowTierShenShouQueue, lineup.HighTierShenShouQueue);

        var lowQueue = new List<BenchmarkShenShouDispatchEntry>();
        var highQueue = new List<BenchmarkShenShouDispatchEntry>();
        // Generation order is: burst and AOE roles first, then fixed_support, then healer_support,
        // then everything else, with ties broken by SlotIndex. Priorities are handed out in this
        // order, so it decides which slot is dispatched first.
        var orderedSlots = partySlots.OrderBy(s => s.Role is "phys_burst" or "mage_aoe" or "magic_aoe" ? 0 : s.Role == "fixed_support" ? 1 : s.Role == "healer_support" ? 2 : 3).ThenBy(s => s.SlotIndex).ToList();
        // Physical and magic names rotate independently through these lists by modulo. For
        // example, the seventh physical pick wraps back to the first name.
        var physicalNames = new[] { "超级灵鹿", "超级飞廉", "超级有熊", "超级神狗", "超级海豚", "超级青鸾" };
        var magicNames = new[] { "超级玉兔", "超级土地公公", "超级猪小戒" };
        var physicalIdx = 0;
        var magicIdx = 0;
        // Priority keeps counting across both sub-slot passes. Every sub-slot 0 entry therefore
        // outranks every sub-slot 1 entry.
        var priority = 0;

        for (var subIdx = 0; subIdx <= 1; subIdx++)
        {
            foreach (var slot in orderedSlots)
            {
                var s0Arch = ResolveSlotS0Archetype(slot);
                // In the first pass, slots whose S0 archetype is speed_shield or turtle_wall get
                // no low-tier entry. In the second pass, every slot gets one.
                if (subIdx == 0 && s0Arch is "speed_shield" or "turtle_wall")
                    continue;
                // Sub-slot 0 follows the slot's S0 archetype. Sub-slot 1 takes the opposite form
                // to the slot's pet role: a non-mage pet role gets a magic pet. Worked example:
                // with a phys_burst slot and a seal_control slot, both with non-mage pet roles,
                // pass 0 gives the first slot a physical pet at priority 1 and skips the second
                // (speed_shield). Pass 1 gives both slots magic pets at priorities 2 and 3.
                var useMagicPet = subIdx == 0
                    ? s0Arch is "mage_burst" or "mage_bruiser"
                    : !IsMagePetRole(slot.PetRole);
                var name = useMagicPet ? magicNames[magicIdx++ % magicNames.Length] : physicalNames[physicalIdx++ % physicalNames.Length];
                var form = useMagicPet ? "magic" : "physic";
                var arch = useMagicPet ? "mage_burst" : "phys_bruiser";
                lowQueue.Add(new BenchmarkShenShouDispatchEntry { Priority = ++priority, SlotIndex = slot.SlotIndex, SubSlotIndex = subIdx, Model = name, Form = form, TacticalArchetype = arch });
            }
        }
        // The high queue numbers its priorities from 1 again. Its priorities are separate from the
        // low queue's.
        priority = 0;

        // Unlike the low queue, no slot is skipped here. Each slot produces exactly two high-tier
        // entries.
        for (var subIdx = 0; subIdx <= 1; subIdx++)
        {
            foreach (var slot in orderedSlots)
            {
                var s0Arch = ResolveSlotS0Archetype(slot);
                // The sub-slot 1 archetype is flipped against the pet role in the same way as the
                // low queue's useMagicPet.
                var effectiveArch = subIdx == 0
                    ? s0Arch
                    : IsMagePetRole(slot.PetRole) ? "phys_bruiser" : "mage_burst";
                // Only speed_shield and turtle_wall get their own models. All other archetypes map
                // to one shared model name.
                var name = effectiveArch == "speed_shield" ? "超级神马"
                    : effectiveArch == "turtle_wall" ? "超级神柚"
                    : effectiveArch is "mage_burst" or "mage_bruiser" ? "超级鲲鹏"
                    : "超级鲲鹏";
                var form = effectiveArch is "mage_burst" or "mage_bruiser" ? "magic" : "physic";
                highQueue.Add(new BenchmarkShenShouDispatchEntry { Priority = ++priority, SlotIndex = slot.SlotIndex, SubSlotIndex = subIdx, Model = name, Form = form, TacticalArchetype = effectiveArch });
            }
        }

        var finalLo = lineup?.LowTierShenShouQueue is { Count: > 0 } loq ? loq : lowQueue;
        var finalHi = lineup?.HighTierShenShouQueue is { Count: > 0 } hiq ? hiq : highQueue;
        return (finalLo, finalHi);
    }

    /// <summary>
    /// Uses the slot's explicit S0 archetype only when it is non-blank and listed in
    /// AllowedTacticalArchetypes. Otherwise seal_control becomes speed_shield, mage pet roles
    /// become mage_burst (for mage_aoe) or mage_bruiser, and everything else becomes phys_bruiser.
    /// turtle_wall can only come from the explicit value.
    /// </summary>
    private static string ResolveSlotS0Archetype(BenchmarkPartySlotTemplate slot)
    {
        if (!string.IsNullOrWhiteSpace(slot.S0TacticalArchetype) && AllowedTacticalArchetypes.Contains(slot.S0TacticalArchetype))
            return slot.S0TacticalArchetype;
        if (slot.Role == "seal_control") return "speed_shield";
        if (IsMagePetRole(slot.PetRole)) return slot.Role == "mage_aoe" ? "mage_burst" : "mage_bruiser";
        return "phys_bruiser";
    }

    /// <summary>策划 ownerLevel→targetSkillSlots 映射表。</summary>
    public static int ResolveTargetPetSkillSlots(int ownerLevel, int tierScore, int subSlotIndex)
    {
        // tierScore buckets select a column from 0 to 9 of the level row below. Scores above 95
        // use the last column.
        var baseIdx = tierScore switch
        {
            <= 15 => 0,
            <= 30 => 1,
            <= 50 => 2,
            <= 60 => 3,
            <= 70 => 4,
            <= 80 => 5,
            <= 86 => 6,
            <= 90 => 7,
            <= 95 => 8,
            _ => 9
        };
        // Each row is non-decreasing from left to right, so a higher tier never lowers the cap for
        // a given level band.
        var lvRow = ownerLevel switch
        {
            < 50 => new[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 12 },
            < 80 => new[] { 3, 4, 5, 6, 7, 8, 10, 11, 12, 14 },
            < 100 => new[] { 3, 4, 6, 7, 8, 10, 12, 13, 14, 16 },
            < 120 => new[] { 3, 5, 6, 8, 10, 12, 14, 15, 16, 18 },
            < 140 => new[] { 3, 5, 7, 9, 11, 14, 16, 17, 18, 20 },
            < 150 => new[] { 4, 6, 8, 10, 12, 15, 17, 19, 20, 22 },
            < 170 => new[] { 4, 6, 8, 10, 13, 16, 18, 20, 21, 23 },
            _ => new[] { 4, 6, 8, 11, 14, 16, 19, 21, 22, 24 },
        };
        var cap = lvRow[baseIdx];
        // Sub-slot 0 gets the full cap. Sub-slot 1 loses 1 once the cap is 8 or more. Later
        // sub-slots lose 1 from cap 5 and 2 from cap 10. All results are floored at 2. Example:
        // level 110 and score 85 give column 6 of the <120 row, which is 14. That yields 14, 13
        // and 12 for sub-slots 0, 1 and 2.
        return subSlotIndex <= 0 ? cap : subSlotIndex == 1 ? Math.Max(2, cap - (cap < 8 ? 0 : 1)) : Math.Max(2, cap - (cap < 5 ? 0 : cap < 10 ? 1 : 2));
    }

    public static (int Growth, int Bp, int Magic, int Agility, int Health, double GrowthClamp, int Shield, string StarName, bool IsShenShou) ResolvePetAptitudesAndCaps(
        BenchmarkTierSpec tier, bool isShenShouGranted, int targetSlots, bool isFastPet, bool isTurtlePet)
    {
        // Without a granted divine beast the star level is 0. With one, scores below 85 give 1
        // star, 85 to 89 give 2 stars, and 90 or more give 3 stars.
        var starLevel = !isShenShouGranted ? 0 : tier.Score < 85 ? 1 : tier.Score < 90 ? 2 : 3;
        // BaseHealth is discarded. Callers of this overload only see the adjusted raw health.
        var (growth, bp, magic, agility, rawHealth, _, growthClamp, shield, starName, isShenShou) = ResolvePetAptitudesAndCapsForStar(tier, starLevel, targetSlots, isFastPet, isTurtlePet);
        return (growth, bp, magic, agility, rawHealth, growthClamp, shield, starName, isShenShou);
    }

    public static (int Growth, int Bp, int Magic, int Agility, int Health, int BaseHealth, double GrowthClamp, int Shield, string StarName, bool IsShenShou) ResolvePetAptitudesAndCapsForStar(
        BenchmarkTierSpec tier, int starLevel, int targetSlots, bool isFastPet, bool isTurtlePet)
    {
        int growth, bp, magic, agility, rawHealth, baseHealth;
        double growthClamp;
        int shield;
        string starName;
        bool isShenShou;

        // Star 0 covers ordinary pets, with stats chosen by tier score. Shield is 0 up to score
        // 60. Above that it is a capped share of targetSlots. For example, score 65 with 9 slots
        // gives min(3, 9/3) = 3.
        if (starLevel <= 0)
        {
            (growth, bp, magic, agility, rawHealth, growthClamp, shield) = tier.Score switch
            {
                <= 15 => (1150, 1050, 3200, 2000, 1180, 1.14d, 0),
                <= 30 => (1280, 1180, 3800, 2300, 1300, 1.20d, 0),
                <= 50 => (1420, 1320, 4500, 2650, 1440, 1.25d, 0),
                <= 60 => (1500, 1420, 5000, 2900, 1550, 1.28d, 0),
                <= 70 => (1560, 1500, 5450, 3150, 1650, 1.31d, Math.Min(3, targetSlots / 3)),
                <= 80 => (1610, 1560, 5850, 3350, 1740, 1.34d, Math.Min(4, targetSlots / 3)),
                <= 86 => (1645, 1610, 6150, 3500, 1800, 1.36d, Math.Min(5, targetSlots / 3)),
                <= 90 => (1670, 1650, 6380, 3620, 1850, 1.38d, Math.Min(6, targetSlots / 2)),
                <= 95 => (1685, 1680, 6520, 3700, 1880, 1.39d, Math.Min(6, targetSlots / 2)),
                _ => (1700, 1700, 6650, 3750, 1900, 1.40d, Math.Min(6, targetSlots / 2)),
            };
            // A fast pet gains 220 health, floored at 1380 and capped at 1900. The turtle override
            // comes next, so a pet flagged as both ends at 420.
            if (isFastPet) rawHealth = Math.Min(1900, Math.Max(rawHealth + 220, 1380));
            if (isTurtlePet) rawHealth = 420;
            // baseHealth is taken after the fast and turtle adjustments but floored at 1100. A
            // turtle pet therefore reports 420 raw health and 1100 base health.
            baseHealth = Math.Max(1100, rawHealth);
            // For star 0, the IsShenShou slot of the result carries this flag (more than 8 skill
            // slots, or score 70 or higher). It also picks the mega-pet name label. Scores of 15
            // or below always get the wild label first.
            var useMegaPetSkill = targetSlots > 8 || tier.Score >= 70;
            var wildStarName = tier.Score <= 15
                ? $"野生{targetSlots}技"
                : useMegaPetSkill ? $"炼妖合宠{targetSlots}技"
                : $"普通宝宝{targetSlots}技";
            return (growth, bp, magic, agility, rawHealth, baseHealth, growthClamp, shield, wildStarName, useMegaPetSkill);
        }

        if (starLevel == 1)
        {
            // One-star pets are limited to 16 skill slots, and this reduced count is used both in
            // the shield formula and in the star name.
            var oneStarSkillSlots = Math.Min(targetSlots, 16);
            (growth, bp, magic, agility, rawHealth, baseHealth, growthClamp, shield) = tier.Score switch
            {
                _ when tier.Score <= 60 => (1800, 1800, 6800, 3800, 2000, 2000, 1.40d, Math.Min(8, Math.Min(4, oneStarSkillSlots / 2))),
                _ when tier.Score <= 70 => (1880, 1880, 7000, 3980, 2100, 2100, 1.52d, Math.Min(8, Math.Max(4, oneStarSkillSlots / 2))),
                _ => (1950, 1950, 7200, 4150, 2200, 2200, 1.60d, Math.Min(8, Math.Max(4, oneStarSkillSlots / 2))),
            };
            // Only two- and three-star results are flagged as divine beasts. One star reports
            // false here.
            isShenShou = false;
            starName = $"1★神兽{oneStarSkillSlots}技";
        }
        else if (starLevel == 2)
        {
            growth = 2100; bp = 2100; magic = 7600;
            agility = tier.Score >= 90 ? 4300 : 4200;
            rawHealth = 2300; baseHealth = 2300; growthClamp = tier.Score >= 90 ? 1.82d : 1.80d;
            // Math.Round uses its default midpoint-to-even rounding here. For example, 14 slots
            // give round(8.12) = 8 inside the 6 to 12 range.
            shield = Math.Min(12, Math.Max(6, (int)Math.Round(targetSlots * 0.58)));
            isShenShou = true;
            starName = $"2★神兽{targetSlots}技";
        }
        else
        {
            (growth, bp, magic, agility, rawHealth, baseHealth, growthClamp, shield) = tier.Score switch
            {
                _ when tier.Score <= 90 => (2150, 2150, 7800, 4600, 2320, 2320, 1.92d, Math.Min(15, Math.Max(8, (int)Math.Round(targetSlots * 0.62)))),
                _ when tier.Score <= 95 => (2180, 2180, 7900, 4800, 2360, 2360, 1.96d, Math.Min(15, Math.Max(10, (int)Math.Round(targetSlots * 0.62)))),
                _ => (2200, 2200, 8000, 5000, 2400, 2400, 2.00d, Math.Min(15, Math.Max(10, (int)Math.Round(targetSlots * 0.65)))),
            };
            isShenShou = true;
            starName = $"3★神兽{targetSlots}技";
        }

        // Unlike star 0, these adjustments leave baseHealth untouched. A fast pet's raw health is
        // lifted to at least 2100 and at most 2400.
        if (isFastPet) rawHealth = Math.Min(2400, Math.Max(rawHealth, 2100));
        if (isTurtlePet) rawHealth = 420;
        return (growth, bp, magic, agility, rawHealth, baseHealth, growthClamp, shield, starName, isShenShou);
    }

    public static int ResolveEquipBracketForTier(int level, BenchmarkTierSpec tier)
    {
        // Tiers without the level-limit effect always use the top bracket, 150.
        if (tier.HasNoLevelLimitEffect)
            return 150;
        // The level is truncated to tens and kept between 10 and 150. From score 60, a units digit
        // of 5 or more rounds up one bracket. Example: level 87 at score 70 gives 90, and level 7
        // gives 20.
        var baseEquipBracket = Math.Clamp(level / 10 * 10, 10, 150);
        if (tier.Score >= 60 && baseEquipBracket < 150 && level % 10 >= 5)
            return Math.Min(150, baseEquipBracket + 10);
        return baseEquipBracket;
    }

    /// <summary>
    /// Returns the weapon gem grade, the armor gem grade and the bracket's gem cap. Every clamp
    /// below has a lower bound of 1 and an upper bound of at least 1, because calculatedGemCap is
    /// at least 1. Math.Clamp therefore never gets min greater than max.
    /// </summary>
    public static (int GemGrade, int ArmorGemGrade, int BracketGemCap) ResolveBracketGemGrades(int baseGemCap, int equipBracket, BenchmarkTierSpec tier)
    {
        if (tier.HasNoLevelLimitEffect)
        {
            // Uncapped tiers take explicit target grades when they are positive. Otherwise they
            // use 20 at score 99 or more and 18 below, with armor one grade lower but at least 1.
            var maxGemGrade = tier.OutputGemTargetGrade > 0 ? tier.OutputGemTargetGrade : tier.Score >= 99 ? 20 : 18;
            var maxArmorGemGrade = tier.ArmorGemTargetGrade > 0 ? tier.ArmorGemTargetGrade : tier.Score >= 99 ? 20 : Math.Max(1, maxGemGrade - 1);
            return (maxGemGrade, maxArmorGemGrade, maxGemGrade);
        }

        var calculatedGemCap = Math.Max(1, equipBracket / 10);
        var jingZhiBonus = tier.HasJingZhiEffect && equipBracket >= 40 ? 1 : 0;
        // The bracket contributes one grade per 10 levels, plus 1 at bracket 40 or above for the
        // JingZhi effect. The configured baseGemCap can only raise this cap.
        var bracketGemCap = Math.Max(baseGemCap, calculatedGemCap + jingZhiBonus);
        int gemGrade;
        int armorGemGrade;
        switch (tier.TierKey)
        {
            case "15_unqualified":
                // Ratio tiers scale the bracket's grade by the tier's GemRatio when it is
                // positive, or by a per-tier default, rounding halves up. Example: bracket 90 at
                // 60_skilled gives round(9 × 0.78) = 7 for weapons and 6 for armor.
                gemGrade = Math.Clamp((int)Math.Round(calculatedGemCap * (tier.GemRatio > 0 ? tier.GemRatio : 0.25d), MidpointRounding.AwayFromZero), 1, bracketGemCap);
                // Only this tier derives armor from its own ratio. The result is still held
                // between 1 and the weapon grade.
                armorGemGrade = Math.Clamp((int)Math.Round(calculatedGemCap * (tier.ArmorGemRatio ?? 0.15d), MidpointRounding.AwayFromZero), 1, gemGrade);
                break;
            case "30_novice":
                gemGrade = Math.Clamp((int)Math.Round(calculatedGemCap * (tier.GemRatio > 0 ? tier.GemRatio : 0.5d), MidpointRounding.AwayFromZero), 1, bracketGemCap);
                armorGemGrade = Math.Clamp(gemGrade - 1, 1, gemGrade);
                break;
            case "50_starter":
                gemGrade = Math.Clamp((int)Math.Round(calculatedGemCap * (tier.GemRatio > 0 ? tier.GemRatio : 0.67d), MidpointRounding.AwayFromZero), 1, bracketGemCap);
                armorGemGrade = Math.Clamp(gemGrade - 1, 1, gemGrade);
                break;
            case "60_skilled":
                gemGrade = Math.Clamp((int)Math.Round(calculatedGemCap * (tier.GemRatio > 0 ? tier.GemRatio : 0.78d), MidpointRounding.AwayFromZero), 1, bracketGemCap);
                armorGemGrade = Math.Clamp(gemGrade - 1, 1, gemGrade);
                break;
            case "70_advanced":
                // These tiers subtract a non-negative offset from the bracket's grade instead of
                // applying a ratio.
                gemGrade = Math.Clamp(calculatedGemCap - Math.Max(0, tier.GemOffsetFromCap), 1, bracketGemCap);
                armorGemGrade = Math.Clamp(gemGrade - 1, 1, gemGrade);
                break;
            case "80_graduated":
                gemGrade = Math.Clamp(calculatedGemCap - Math.Max(0, tier.GemOffsetFromCap), 1, bracketGemCap);
                armorGemGrade = Math.Clamp(gemGrade - 1, 1, gemGrade);
                break;
            case "86_cherished":
                // Top tiers use the full cap, which can include the JingZhi bonus and baseGemCap.
                // 86_cherished keeps armor one grade lower.
                gemGrade = bracketGemCap;
                armorGemGrade = Math.Clamp(bracketGemCap - 1, 1, gemGrade);
                break;
            case "90_master":
                gemGrade = bracketGemCap;
                armorGemGrade = bracketGemCap;
                break;
            default:
                // For unlisted tier keys, an explicit target grade wins when positive. It is still
                // capped by bracketGemCap, and armor is capped by the weapon grade.
                gemGrade = tier.OutputGemTargetGrade > 0
                    ? Math.Clamp(tier.OutputGemTargetGrade, 1, bracketGemCap)
                    : Math.Clamp((int)Math.Round(calculatedGemCap * (tier.GemRatio > 0 ? tier.GemRatio : 0.67d), MidpointRounding.AwayFromZero), 1, bracketGemCap);
                armorGemGrade = tier.ArmorGemTargetGrade > 0
                    ? Math.Clamp(tier.ArmorGemTargetGrade, 1, gemGrade)
                    : Math.Clamp(gemGrade - 1, 1, gemGrade);
                break;
        }

        return (gemGrade, armorGemGrade, bracketGemCap);
    }

    /// <summary>
    /// Forwards to ResolveBracketGemGrades with its other arguments. The level does not take part
    /// in the result.
    /// </summary>
    private static (int GemGrade, int ArmorGemGrade, int BracketGemCap) ComputeGemGrades(int level, int baseGemCap, int equipBracket, BenchmarkTierSpec tier) =>
        ResolveBracketGemGrades(baseGemCap, equipBracket, tier);

    /// <summary>
    /// Returns the total primary and secondary double-plus values over the counted pieces. Without
    /// a double-plus configuration it falls back to a bracket-scaled green value, capped at 80
    /// each.
    /// </summary>
    private static (int GreenPrimary, int GreenSecondary) ComputeLegalDoublePlusTotal(int equipBracket, BenchmarkTierSpec tier)
    {
        if (tier.DoublePlusMaxPerPiece <= 0 || tier.DoublePlusPieceCount <= 0)
        {
            var greenPrimary = (int)Math.Round(equipBracket * ResolveGreenPrimaryMult(tier) * 0.4d);
            var greenSecondary = (int)Math.Round(equipBracket * ResolveGreenSecondaryMult(tier) * 0.4d);
            return (Math.Min(80, greenPrimary), Math.Min(80, greenSecondary));
        }
        // At most two pieces count. The per-piece value scales with bracket/150, floored at 20%
        // and rounded halves up into the range 0 to 40.
        var pieceCount = Math.Min(2, tier.DoublePlusPieceCount);
        var perPieceFromBracket = Math.Clamp(equipBracket / 150d, 0.2d, 1.0d);
        var perPiece = Math.Clamp((int)Math.Round(tier.DoublePlusMaxPerPiece * perPieceFromBracket, MidpointRounding.AwayFromZero), 0, 40);
        var greenP = tier.GreenPrimaryMult ?? 1.0d;
        // The secondary value is a ratio of the primary one. The configured secondary/primary
        // multipliers set it, clamped to the range 0 to 1. Without them, score decides it: none up
        // to 50, full from 99, and 0.78 in between. Example: bracket 90, max 30 per piece and
        // score 80 give a per-piece value of 18 and a secondary of 14, so the result is (36, 28).
        var secondaryRatio = tier.GreenSecondaryMult is { } gs && greenP > 1e-6
            ? Math.Clamp(gs / greenP, 0.0d, 1.0d)
            : tier.Score <= 50 ? 0.0d : tier.Score >= 99 ? 1.0d : 0.78d;
        var perPieceSecondary = Math.Clamp((int)Math.Round(perPiece * secondaryRatio, MidpointRounding.AwayFromZero), 0, 40);
        return (perPiece * pieceCount, perPieceSecondary * pieceCount);
    }
    /// <summary>
    /// 从装备名动态解析五维加成（根据等级和件数）。
    /// </summary>
    private static void ApplySuitFiveStatBonus(
        int level, int pieces, string suitType, string? suitName,
        ref int ti, ref int mo, ref int li, ref int nai, ref int min)
    {
        // Bonuses apply only from three pieces of the matching suit type with a named suit. A
        // fifth piece raises the flat part.
        if (pieces < 3 || !string.Equals(suitType, "变化术", StringComparison.Ordinal) || string.IsNullOrWhiteSpace(suitName)) return;

        bool is5 = pieces >= 5;
        switch (suitName)
        {
            case "狂豹人形":
            case "夜罗刹":
            case "嗜天虎":
            case "幽灵":
                // One group of suits adds level/4 plus 15, or 25 with five pieces. The other group
                // adds level/3 plus 5, or 15. Both give 55 at level 120 with five pieces, but at
                // level 60 with three pieces they give 30 versus 25.
                li += (level / 4) + (is5 ? 25 : 15);
                break;
            case "修罗傀儡鬼":
            case "巨力神猿":
                li += (level / 3) + (is5 ? 15 : 5);
                break;
            case "金身罗汉":
            case "藤蔓妖花":
                ti += (level / 3) + (is5 ? 15 : 5);
                break;
            case "大力金刚":
            case "踏云兽":
                ti += (level / 4) + (is5 ? 25 : 15);
                break;

            case "炎魔神":
            case "葫芦宝贝":
                mo += (level / 4) + (is5 ? 25 : 15);
                break;
            case "混沌兽":
            case "长眉灵猴":
                mo += (level / 3) + (is5 ? 15 : 5);
                break;

            case "猫灵人形":
            case "雾中仙":
            case "巴蛇":
                min += (level / 4) + (is5 ? 25 : 15);
                break;
            case "修罗傀儡妖":
                min += (level / 3) + (is5 ? 15 : 5);
                break;

            default:
                break;
        }
    }
    private static void ComputeSchoolPassiveBonuses(
        IReadOnlyCollection<string>? passives, int skLv,
        out int hp, out int mp, out int hit, out int dmg, out int def, out int ling, out int spd)
    {
        // All outputs are zeroed first, so null or empty passives yield all zeros. Unknown passive
        // names add nothing. Each listed passive adds once per occurrence, so duplicates stack.
        hp = mp = hit = dmg = def = ling = spd = 0;
        if (passives is null || passives.Count == 0) return;
        foreach (var passive in passives)
        {
            switch (passive)
            {
                case "火云术":
                case "龙腾术":
                case "黄庭经":
                case "灵通术":
                case "观音咒":
                case "修仙术":
                case "为官之道":
                case "佛光普照":
                case "魔兽神功":
                case "姊妹相随":
                case "九转玄功":
                case "神木恩泽":
                case "阴风绝章":
                case "倾国倾城":
                case "九黎战歌":
                case "神通广大":
                    hp += skLv * 6;
                    break;
                case "霹雳咒":
                case "幽冥术":
                case "狂兽诀":
                case "歧黄之术":
                case "神兵鉴赏":
                case "呼风唤雨":
                case "牛逼神功":
                case "五行学说":
                case "迷情大法":
                case "武神显圣":
                case "地冥妙法":
                case "沉鱼落雁":
                case "魔神降世":
                case "齐天逞胜":
                    mp += skLv * 3;
                    break;
                case "诵经":
                case "龙附术":
                case "符之术":
                case "拘魂诀":
                case "混天术":
                case "牛虱阵":
                case "金刚经":
                case "乾坤袖":
                case "瞬息万变":
                case "枯骨心法":
                case "闭月羞花":
                case "阴阳二气诀":
                    // These passives also add a flat 1 damage each, independent of skill level.
                    hit += skLv * 3; dmg += 1;
                    break;
                case "十方无敌":
                case "兵铸乾坤":
                case "啸傲":
                case "如意金箍":
                case "生死搏":
                    // Fractional multipliers are floored after multiplying. Example: skill level
                    // 150 gives 375 damage here, 225 defense and 330 ling below.
                    dmg += (int)Math.Floor(skLv * 2.5);
                    break;
                case "乾坤塔":
                case "小乘佛法":
                case "金刚之躯":
                case "混元神功":
                    def += (int)Math.Floor(skLv * 1.5);
                    break;
                case "九龙诀":
                case "万灵诸念":
                case "震天诀":
                case "盘丝大法":
                    ling += (int)Math.Floor(skLv * 2.2);
                    break;
                case "天地无极":
                case "腾云驾霧":
                    spd += skLv * 2;
                    break;
                case "秘影迷踪":
                    spd += (int)Math.Floor(skLv * 0.3);
                    break;
                case "清歌妙舞":
                    // skLv * skLv / 900 is integer division. At level 150 that gives 150 + 25 - 1
                    // = 174 speed. The Math.Max keeps a level of 0 from going negative.
                    spd += Math.Max(0, skLv + (skLv * skLv / 900) - 1);
                    break;
            }
        }
    }
    /// <summary>
    /// Returns the first count skills of the role's six-entry list, never more than six. Any role
    /// not listed uses the default list.
    /// </summary>
    private static IReadOnlyList<string> ResolveSpecialSkillsForRole(string role, int count)
    {
        if (count <= 0) return Array.Empty<string>();
        string[] candidates = role switch
        {
            "phys_burst" => new[] {
                "破血狂攻", "弱点击破", "野兽之力", "晶清诀", "罗汉金钟", "破碎无双"
            },
            "mage_aoe" => new[] {
                "琴音三叠", "晶清诀", "罗汉金钟", "水清诀", "凝滞术", "光辉之甲"
            },
            "seal_control" => new[] {
                "晶清诀", "罗汉金钟", "笑里藏刀", "流云诀", "水清诀", "慈航普度"
            },
            _ => new[] {
                "晶清诀", "罗汉金钟", "四海升平", "水清诀", "光辉之甲", "慈航普度"
            }
        };
        return candidates.Take(Math.Clamp(count, 0, candidates.Length)).ToArray();
    }
    /// <summary>
    /// Returns the physical, magic and defensive normal pet models for the owner's level band.
    /// Example: level 100 falls in the band below 120.
    /// </summary>
    public static (string PhysicsNormal, string MagicNormal, string Defensive) ResolveLevelAppropriateNormalPetModels(int ownerLevel)
    {
        if (ownerLevel < 45) return ("马面", "牛头", "牛头");
        if (ownerLevel < 75) return ("雷鸟人", "蛟龙", "凤凰");
        if (ownerLevel < 95) return ("日游神", "泪妖", "芙蓉仙子");
        if (ownerLevel < 120) return ("鬼将", "画魂", "吸血鬼");
        if (ownerLevel < 135) return ("夜罗刹", "画魂", "噬天虎");
        if (ownerLevel < 155) return ("机关人", "画魂", "夜罗刹");
        if (ownerLevel < 175) return ("修罗傀儡鬼", "混沌兽", "机关人");
        return ("毗舍童子", "涂山雪", "持国巡守");
    }

    /// <summary>
    /// Gives a short display tag for a tactical archetype. speed_shield uses a different tag at
    /// sub-slot 3. Unknown archetypes are tagged one way for sub-slot 0 and another way otherwise.
    /// </summary>
    private static string ShortRoleTag(string tacticalArchetype, int subIdx) => tacticalArchetype switch
    {
        "speed_shield" => subIdx == 3 ? "法防" : "卡速",
        "turtle_wall" => "龟速",
        "phys_stealth" => "隐攻",
        "phys_breaker" => "点杀",
        "phys_violent" => "敏攻",
        "phys_bruiser" => "耐攻",
        "mage_burst" => "核法",
        "mage_bruiser" => "耐法",
        _ => subIdx == 0 ? "主战" : "备战"
    };

    /// <summary>
    /// Returns the model name and writes a display name to resolvedName. A starred pet with a
    /// non-blank override model always uses that override. Starred pets without one fall through to
    /// the normal models.
    /// </summary>
    private static string ResolveMatrixPetModel(
        int ownerLevel, BenchmarkTierSpec tier, string effectivePetRole, string tacticalArchetype, int subIdx, int starLevel, string? shenShouModelOverride, int targetSlots,
        out string resolvedName)
    {
        var lvModels = ResolveLevelAppropriateNormalPetModels(ownerLevel);
        var physNormal = lvModels.PhysicsNormal;
        var magNormal = lvModels.MagicNormal;
        var defNormal = lvModels.Defensive;

        if (starLevel > 0 && !string.IsNullOrWhiteSpace(shenShouModelOverride))
        {
            var roleTag = ShortRoleTag(tacticalArchetype, subIdx);
            resolvedName = $"{tier.Score}·{starLevel}★{roleTag}·{shenShouModelOverride}";
            // Display names are cut to their first 24 UTF-16 characters.
            if (resolvedName.Length > 24) resolvedName = resolvedName[..24];
            return shenShouModelOverride;
        }

        // The quality label depends on tier score, and from score 51 on also on skill slots (9 or
        // more is labelled as a merged pet). The fast and turtle branches use it in their names.
        var qualityLabel = tier.Score <= 15 ? "野生" : tier.Score <= 30 ? "蓝书" : tier.Score <= 50 ? "半红" : targetSlots >= 9 ? $"{targetSlots}技炼妖" : "全红";

        if (effectivePetRole == "fast_support")
        {
            var model = tier.Score <= 15 ? "护卫" : defNormal;
            resolvedName = $"{qualityLabel}千速·{model}";
            return model;
        }
        if (effectivePetRole == "turtle_tank")
        {
            resolvedName = $"{qualityLabel}龟速·树怪";
            return "树怪";
        }

        var isMage = IsMagePetRole(effectivePetRole);
        // At score 15 or below, mages get a fixed model, and others get a level-dependent one with
        // the threshold at 35. These ignore the level-band table.
        if (tier.Score <= 15)
        {
            var normalPet = isMage ? "树怪" : ownerLevel >= 35 ? "马面" : "护卫";
            resolvedName = $"野生·{normalPet}";
            return normalPet;
        }

        var modelName = isMage ? magNormal : physNormal;
        var roleShort = ShortRoleTag(tacticalArchetype, subIdx);
        resolvedName = $"{tier.Score}·{roleShort}·{modelName}";
        if (resolvedName.Length > 24) resolvedName = resolvedName[..24];
        return modelName;
    }
}
