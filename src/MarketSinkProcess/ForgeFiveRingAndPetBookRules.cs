/*
 * Checks and prices crafting, upgrading, decomposing and exchange actions, and runs random rerolls
 * on equipment attributes and pet skill-book learning. Every method is static: it fills defaults
 * from a fresh config when none is passed and returns a result record or tuple, with a failure
 * code and message on rejection. Slot text is compared only after NormalizeSlotCategory maps it to
 * one category. ExecuteFiveRingRefinementStep and the two pet methods also change the state
 * objects passed in. LockPetRedSkillSlot adds skills to the per-pet locked set that
 * ApplyPetSkillBookWithSharedPool reads when it picks which skill to replace, and the pity counter
 * in the pool object is shared by all of an account's pets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// 账号域制造体系、灵饰洗练与召唤兽兽决池结算工具包：
/// 1. 【制造指南书与炼骨灵铁】 [ValidateForgeAndEvaluateCost]：
///    - 校验制造指南书部位/等级与目标模板一致，炼铁等级不得低于指南书等级。
///    - 强化打造在配置等级区间内必须消耗周常催化石《精魄灵石》，并计算白银（强化打造 ×1.5）与体力。
/// 2. 【书/铁 2 本升阶 (2:1)】[EvaluateBookOrIronTwoInOne]：
///    - 两件同级材料合 1 升阶，制造指南书须部位一致，按等级计算白银。
/// 3. 【双通道拆解】[EvaluateScrapDecompose]：
///    - 装备返还器魂晶与天工锻造粹，灵饰返还星辉尘与灵饰残谱；120 级及以上额外 +1 精粹。
/// 4. 【精粹兑换自选书】[EvaluateEssenceTenInOneExchange]：
///    - 满阈值的锻造精粹（或灵饰残谱）→ 兑换自选部位的制造指南书（或灵饰图鉴）。
/// 5. 【洗练/熔炼/点化】 [ExecuteFiveRingRefinementStep]：
///    - 4 类流水线各自计算白银、材料消耗与随机词条，并记录快照。
/// 6. 【召唤兽账号共享兽决池】[ApplyPetSkillBookWithSharedPool] / [LockPetRedSkillSlot]：
///    - 跨召唤兽共用保底计数器与锁格名单，满保底时优先追加技能。
/// 7. 【废兽决兑换高级兽决】 [EvaluateScrapPetBooksToHighBook]：
///    - 按配置数量的废兽决 → 兑换 1 本指定高级兽决。
/// </summary>
public static class ForgeFiveRingAndPetBookRules
{
    /// <summary>
    /// Lookup is case-insensitive. The helmet, necklace, clothing, belt and shoe names in the set
    /// are caught by earlier branches of NormalizeSlotCategory, so reaching this set only maps
    /// weapon names (and 武器 itself) to 武器.
    /// </summary>
    private static readonly HashSet<string> ValidEquipSlots = new(StringComparer.OrdinalIgnoreCase)
    {
        "武器", "头盔", "项链", "衣服", "腰带", "鞋", "剑", "刀", "枪", "扇", "魔棒", "爪刺", "双剑", "飘带", "锤", "斧", "环圈", "弓弩", "法珠", "宝珠", "灯笼", "巨剑", "伞"
    };

    /// <summary>
    /// 规范化器物部位分类（例如：铠甲/女衣/布衣 归为“衣服”，挂坠归为“项链”，各类武器归为“武器”）。
    /// </summary>
    public static string NormalizeSlotCategory(string? rawSlot)
    {
        // Null or blank gives an empty string, which EvaluateBookOrIronTwoInOne and
        // EvaluateEssenceTenInOneExchange reject as a missing slot. In
        // ValidateForgeAndEvaluateCost a blank target can never equal the non-blank book category.
        if (string.IsNullOrWhiteSpace(rawSlot)) return string.Empty;
        string s = rawSlot.Trim();
        if (s is "头盔" or "发钗" or "冠") return "头盔";
        if (s is "项链" or "挂坠") return "项链";
        if (s is "衣服" or "铠甲" or "女衣" or "布衣") return "衣服";
        if (s == "腰带") return "腰带";
        if (s is "鞋" or "靴" or "履") return "鞋";
        // Each accessory name keeps its own category, so a ring book never matches an earring
        // template.
        if (s is "戒指" or "耳饰" or "佩饰" or "手镯") return s;
        if (ValidEquipSlots.Contains(s)) return "武器";
        // Unknown names pass through trimmed, so two identical unknown names still compare equal.
        return s;
    }

    /// <summary>
    /// 1. 【强绑定模板等级校验、白银与体力双消按 N 级扣减、周常催化石强制拦截】
    /// </summary>
    public static ForgeValidationAndCostResult ValidateForgeAndEvaluateCost(
        string? bookSlotType,
        int bookLevel,
        int ironLevel,
        string? targetTemplateSlotType,
        int targetTemplateLevel,
        bool isEnhancedForge,
        int providedJingpoCatalystCount = 0,
        ForgeRulesConfig? config = null)
    {
        ForgeRulesConfig cfg = config ?? new ForgeRulesConfig();

        // The book level must be a multiple of 10 from 10 to 150. This rejection echoes the raw
        // slot text, not a normalized one.
        if (string.IsNullOrWhiteSpace(bookSlotType) || bookLevel <= 0 || bookLevel > 150 || bookLevel % 10 != 0)
        {
            return new ForgeValidationAndCostResult(false, bookLevel, bookSlotType ?? string.Empty, isEnhancedForge, false, 0, cfg.JingpoCatalystTemplateId, 0L, 0, "MK_FORGE_INVALID_BOOK", $"制造指南书部位 ('{bookSlotType}') 或等级 ({bookLevel}) 非法。");
        }

        string normalizedBookSlot = NormalizeSlotCategory(bookSlotType);
        string normalizedTargetSlot = NormalizeSlotCategory(targetTemplateSlotType);

        // Both the normalized slot and the exact level must match. The template level is compared
        // with the book, never with the iron.
        if (!string.Equals(normalizedBookSlot, normalizedTargetSlot, StringComparison.OrdinalIgnoreCase) || targetTemplateLevel != bookLevel)
        {
            return new ForgeValidationAndCostResult(false, bookLevel, normalizedBookSlot, isEnhancedForge, false, 0, cfg.JingpoCatalystTemplateId, 0L, 0, "MK_FORGE_TEMPLATE_MISMATCH", $"打造模板校验拦截：制造指南书为【{bookLevel}级·{normalizedBookSlot}】，但请求打造的目标模板为【{targetTemplateLevel}级·{normalizedTargetSlot}】，部位或等级不匹配！");
        }

        // The iron may be higher than the book. Only a lower iron is rejected.
        if (ironLevel < bookLevel)
        {
            return new ForgeValidationAndCostResult(false, bookLevel, normalizedBookSlot, isEnhancedForge, false, 0, cfg.JingpoCatalystTemplateId, 0L, 0, "MK_FORGE_IRON_LEVEL_TOO_LOW", $"百炼精铁等级 ({ironLevel}) 低于制造指南书等级 ({bookLevel})，无法打造。");
        }

        // The catalyst is needed only for an enhanced forge whose level falls in the inclusive
        // configured range. Outside that range an enhanced forge still pays 1.5× silver but uses
        // no catalyst.
        bool consumeCatalyst = isEnhancedForge && bookLevel >= cfg.EnhancedCatalystMinLevel && bookLevel <= cfg.EnhancedCatalystMaxLevel;
        int catalystAmt = consumeCatalyst ? 1 : 0;

        // catalystAmt is at most 1, so any count of 1 or more passes. The rejection still reports
        // that a catalyst is required and how many.
        if (consumeCatalyst && providedJingpoCatalystCount < catalystAmt)
        {
            return new ForgeValidationAndCostResult(false, bookLevel, normalizedBookSlot, true, true, catalystAmt, cfg.JingpoCatalystTemplateId, 0L, 0, "MK_FORGE_MISSING_JINGPO_CATALYST", $"{bookLevel} 级强化打造必须消耗 {catalystAmt} 颗周常催化石【精魄灵石】(TemplateId={cfg.JingpoCatalystTemplateId})，当前提供数量为 {providedJingpoCatalystCount}！");
        }

        // Integer division: with coefficient 25, 25/10 gives 2, so level 120 costs 120×120×2 =
        // 28800. Any coefficient below 20 gives a multiplier of 1.
        long silverCost = (long)bookLevel * bookLevel * Math.Max(1, cfg.SilverCostPerLevelCoeff / 10);
        // The double product is cut to a whole number: 28800 becomes 43200.
        if (isEnhancedForge) silverCost = (long)(silverCost * 1.5);

        // Stamina is (level/10) × per-ten cost, never below 10. For example, 120 with cost 3 gives
        // 36, and 60 with cost 1 gives 6, which is raised to 10.
        int staminaCost = Math.Max(10, (bookLevel / 10) * Math.Max(1, cfg.StaminaCostPerTenLevels));

        return new ForgeValidationAndCostResult(true, bookLevel, normalizedBookSlot, isEnhancedForge, consumeCatalyst, catalystAmt, cfg.JingpoCatalystTemplateId, silverCost, staminaCost);
    }

    /// <summary>
    /// 2. 【同级制造指南书或炼铁 2 本合 1 升阶】
    /// </summary>
    public static BookIronTwoInOneResult EvaluateBookOrIronTwoInOne(
        bool isBook,
        int level1,
        int level2,
        string? slotType1 = null,
        string? slotType2 = null,
        ForgeRulesConfig? config = null)
    {
        ForgeRulesConfig cfg = config ?? new ForgeRulesConfig();

        // The level match is checked before the range, and the failure result reports level1 as
        // both the source and the target level.
        if (level1 != level2)
        {
            return new BookIronTwoInOneResult(false, isBook, level1, level1, slotType1, isBook ? cfg.BookItemTemplateId : cfg.IronItemTemplateId, 0L, "MK_2IN1_LEVEL_MISMATCH", $"两件材料等级不一致 ({level1} vs {level2})，无法执行 2 合 1 升阶。");
        }

        // The range is inclusive, and the level must also be a multiple of 10.
        if (level1 < cfg.TwoInOneMinLevel || level1 > cfg.TwoInOneMaxLevel || level1 % 10 != 0)
        {
            return new BookIronTwoInOneResult(false, isBook, level1, level1, slotType1, isBook ? cfg.BookItemTemplateId : cfg.IronItemTemplateId, 0L, "MK_2IN1_LEVEL_OUT_OF_RANGE", $"仅开放 {cfg.TwoInOneMinLevel}~{cfg.TwoInOneMaxLevel} 级书铁 2 合 1 升阶（当前等级：{level1}）。");
        }

        string? normalizedSlot = null;
        // Slots are checked only for books. Iron results carry a null slot.
        if (isBook)
        {
            string s1 = NormalizeSlotCategory(slotType1 ?? string.Empty);
            string s2 = NormalizeSlotCategory(slotType2 ?? string.Empty);
            // A blank first slot is rejected even when the second is blank too, so two slotless
            // books cannot be merged.
            if (string.IsNullOrWhiteSpace(s1) || !string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase))
            {
                return new BookIronTwoInOneResult(false, true, level1, level1, s1, cfg.BookItemTemplateId, 0L, "MK_2IN1_BOOK_SLOT_MISMATCH", $"制造指南书 2 合 1 必须为相同部位（当前：'{slotType1}' vs '{slotType2}'）。");
            }
            normalizedSlot = s1;
        }

        // The new level is not capped, so a level equal to TwoInOneMaxLevel gives max + step. The
        // silver cost depends only on the source level: level 80 costs 80000.
        int targetUpgradedLevel = level1 + cfg.TwoInOneStepLevel;
        long upgradeCost = level1 * 1000L;

        return new BookIronTwoInOneResult(true, isBook, level1, targetUpgradedLevel, normalizedSlot, isBook ? cfg.BookItemTemplateId : cfg.IronItemTemplateId, upgradeCost);
    }

    /// <summary>
    /// 5. 【洗练/熔炼/点化】 [ExecuteFiveRingRefinementStep]
    /// </summary>
    public static (PeakSnapshotOperationResult OpResult, long SilverCost, int DustCost, string? LockedSuitName) ExecuteFiveRingRefinementStep(
        PeakSnapshotState state,
        PeakSnapshotSystemKind ringKind,
        int equipLevel,
        int snapshotIntervalX = 10,
        string? lockedAffixKey = null,
        double? lockedAffixValue = null,
        Random? rng = null,
        FiveRingRefinementConfig? config = null)
    {
        ArgumentNullException.ThrowIfNull(state);
        FiveRingRefinementConfig cfg = config ?? new FiveRingRefinementConfig();
        Random dice = rng ?? Random.Shared;

        // The kind is written onto the caller's state before recording, so it stays changed
        // whatever RecordOperation returns.
        state.SystemKind = ringKind;
        // The new values go into a copy. Keys this step does not touch carry over, and the state's
        // own dictionary is left as it is until RecordOperation gets the copy.
        var nextAttrs = new Dictionary<string, double>(state.CurrentAttributes, StringComparer.Ordinal);

        long silverCost;
        int dustCost = 0;
        string? suitApplied = null;

        // Integer division runs before conversion: level 59 gives 0, raised to 1; 119 gives 1; 120
        // and 150 both give 2.
        double levelScale = Math.Max(1, equipLevel / 60);

        switch (ringKind)
        {
            case PeakSnapshotSystemKind.WhiteStatReforge:
                silverCost = cfg.WhiteReforgeSilverBase * (long)levelScale;
                // Random.Next excludes its upper bound, so damage at level 120 is 384 plus −15 to
                // 44, rounded to one decimal.
                nextAttrs["伤害"] = Math.Round(equipLevel * 3.2 + dice.Next(-15, 45), 1);
                nextAttrs["命中"] = Math.Round(equipLevel * 3.8 + dice.Next(-20, 55), 1);
                break;

            case PeakSnapshotSystemKind.SmeltRefinement:
                silverCost = cfg.SmeltSilverBase * (long)levelScale;
                double curDef = nextAttrs.GetValueOrDefault("熔炼防御");
                double curHp = nextAttrs.GetValueOrDefault("熔炼气血");
                // Values drift from their previous value and are held to a band. For level 120,
                // defense moves by −5 to 8 within [−20, 60], and HP by −15 to 27 within [−60,
                // 180].
                nextAttrs["熔炼防御"] = Math.Clamp(curDef + dice.Next(-5, 9), -20, equipLevel / 2.0);
                nextAttrs["熔炼气血"] = Math.Clamp(curHp + dice.Next(-15, 28), -60, equipLevel * 1.5);
                break;

            case PeakSnapshotSystemKind.LingShiSingleLockQuench:
                silverCost = cfg.LingShiSingleLockSilverBase * (long)levelScale;
                dustCost = cfg.LingShiSingleLockDustCost;
                // The locked affix is written only when both key and value are given. Otherwise
                // the key keeps whatever value the copy carried over.
                if (!string.IsNullOrWhiteSpace(lockedAffixKey) && lockedAffixValue.HasValue)
                {
                    nextAttrs[lockedAffixKey] = lockedAffixValue.Value;
                }
                nextAttrs["副词条_伤害"] = Math.Round(equipLevel * 0.15 + dice.Next(1, 16), 1);
                nextAttrs["副词条_速度"] = Math.Round(equipLevel * 0.12 + dice.Next(1, 14), 1);
                break;

            // Any enum value not listed above is priced and rolled as a suit dianhua step.
            case PeakSnapshotSystemKind.SuitDianhuaDynamic:
            default:
                silverCost = cfg.SuitDianhuaSilverBase * (long)levelScale;
                // The suit is chosen uniformly from the configured list. An empty list leaves the
                // suit name null but still rolls the score.
                if (cfg.EighteenCoreSuits.Count > 0)
                {
                    suitApplied = cfg.EighteenCoreSuits[dice.Next(cfg.EighteenCoreSuits.Count)];
                }
                nextAttrs["套装加成评分"] = (equipLevel * 1.5) + dice.Next(10, 60);
                break;
        }

        // The interval and the new attributes go to the guard unchanged, and its result is
        // returned beside the costs worked out here.
        var opResult = PeakSnapshotGuard.RecordOperation(state, nextAttrs, snapshotIntervalX);

        return (opResult, silverCost, dustCost, suitApplied);
    }

    /// <summary>
    /// 3. 【双通道拆解】装备返还器魂晶与天工锻造粹，灵饰返还星辉尘与灵饰残谱。
    ///    结算公式：(等级 / 20，至少 1) × 每 20 级基础数量。
    /// </summary>
    public static EquipmentDecomposeResult EvaluateScrapDecompose(
        int itemTemplateId,
        int equipLevel,
        bool isLingShi = false,
        bool isNoRecycleLocked = false,
        DualChannelDecomposeConfig? config = null)
    {
        DualChannelDecomposeConfig cfg = config ?? new DualChannelDecomposeConfig();

        // The NoRecycle flag is checked before the id and level, so a locked item is refused even
        // if its data is otherwise invalid.
        if (isNoRecycleLocked)
        {
            return new EquipmentDecomposeResult(false, itemTemplateId, equipLevel, isLingShi, 0, string.Empty, 0, 0, string.Empty, 0, "MK_DECOMPOSE_NORECYCLE_LOCKED", "该装备带有交易行半成品禁回炉标记 (NoRecycle=true)，禁止拆解或二次回炉！");
        }

        if (itemTemplateId <= 0 || equipLevel <= 0)
        {
            return new EquipmentDecomposeResult(false, itemTemplateId, equipLevel, isLingShi, 0, string.Empty, 0, 0, string.Empty, 0, "MK_DECOMPOSE_INVALID_EQUIP", "拆解目标不是有效的装备、灵饰或召唤兽装备。");
        }

        // 拆解/回炉结算公式：(等级 / 20，向下取整，至少 1) × 每 20 级基础数量
        int tierMultiplier = Math.Max(1, equipLevel / 20);
        // Tiers use floor(level/20), never below 1. Level 130 with base 2 gives 6×2 = 12, and
        // level 10 gives 1×2 = 2.
        int crystalAmt = tierMultiplier * Math.Max(1, cfg.BaseCrystalPerTwentyLevels);

        // Level 120 and above adds one essence. The total is never below 1, even if the configured
        // base is zero or negative.
        int highLevelBonus = equipLevel < 120 ? 0 : 1;
        int guaranteedEssence = Math.Max(1, cfg.GuaranteedEssencePerDecompose + highLevelBonus);

        // One flag switches both outputs: accessories give star dust and scroll fragments, and
        // everything else gives crystals and forge essence.
        int dustTemplateId = isLingShi ? cfg.StarDustTemplateId : cfg.SpiritCrystalTemplateId;
        string dustName = isLingShi ? "星辉尘" : "器魂晶";

        int essenceTemplateId = isLingShi ? cfg.LingShiScrollFragmentTemplateId : cfg.ForgeEssenceTemplateId;
        string essenceName = isLingShi ? "灵饰残谱" : "天工锻造粹";

        return new EquipmentDecomposeResult(true, itemTemplateId, equipLevel, isLingShi, dustTemplateId, dustName, crystalAmt, essenceTemplateId, essenceName, guaranteedEssence);
    }

    /// <summary>
    /// 4. 【精粹兑换自选书】扣除阈值数量的精粹（或灵饰残谱），兑换自选部位的制造指南书（或灵饰图鉴），等级限定在 60~150。
    /// </summary>
    public static EssenceTenInOneExchangeResult EvaluateEssenceTenInOneExchange(
        int providedEssenceCount,
        bool isLingShiFragment,
        string? selectedSlotType,
        int selectedBookLevel = 120,
        DualChannelDecomposeConfig? decomposeConfig = null,
        ForgeRulesConfig? forgeConfig = null)
    {
        DualChannelDecomposeConfig decompCfg = decomposeConfig ?? new DualChannelDecomposeConfig();
        ForgeRulesConfig forgeCfg = forgeConfig ?? new ForgeRulesConfig();

        // The threshold is never below 1. Only the threshold amount is reported as consumed, and
        // any surplus is left to the caller.
        int threshold = Math.Max(1, decompCfg.EssenceCombineThreshold);
        int consumeId = isLingShiFragment ? decompCfg.LingShiScrollFragmentTemplateId : decompCfg.ForgeEssenceTemplateId;

        // The count is checked before the slot, so a short count is reported even when the slot is
        // also invalid.
        if (providedEssenceCount < threshold)
        {
            return new EssenceTenInOneExchangeResult(false, consumeId, 0, 0, selectedSlotType ?? string.Empty, selectedBookLevel, "MK_ESSENCE_INSUFFICIENT", $"自选兑换高级书需满 {threshold} 个精粹（当前仅有 {providedEssenceCount} 个）。");
        }

        // A weapon name such as 剑 becomes 武器, so the book granted is for the category, not the
        // exact weapon.
        string normalizedSlot = NormalizeSlotCategory(selectedSlotType);
        if (string.IsNullOrWhiteSpace(normalizedSlot))
        {
            return new EssenceTenInOneExchangeResult(false, consumeId, 0, 0, string.Empty, selectedBookLevel, "MK_ESSENCE_INVALID_TARGET_SLOT", "请指定合法的自选制造书或灵饰图鉴部位。");
        }

        int resultItemId = isLingShiFragment ? forgeCfg.LingShiBookTemplateId : forgeCfg.BookItemTemplateId;
        // The level is clamped, not rejected: 200 becomes 150 and 10 becomes 60. It is not forced
        // to a multiple of 10, so 125 stays 125.
        int finalSelectedLevel = Math.Clamp(selectedBookLevel, 60, 150);

        return new EssenceTenInOneExchangeResult(true, consumeId, threshold, resultItemId, normalizedSlot, finalSelectedLevel);
    }

    /// <summary>
    /// 6.1: 【账号共享兽决池打书】
    ///      满保底阈值且未满格时直接追加技能并清零计数器；
    ///      否则替换首个未锁定技能（全部锁定时未满格则追加，满格则替换末位），计数器加 1。
    ///      共享账号兽决池：跨召唤兽共用保底计数器与锁格名单。
    /// </summary>
    public static PetSkillBookApplyResult ApplyPetSkillBookWithSharedPool(
        SharedPetBookPoolState poolState,
        long petId,
        IReadOnlyList<string> currentSkills,
        string newSkillName,
        int maxSkillSlots = 8,
        bool forceOverwriteWithoutGuarantee = false,
        PetBookPityAndExchangeConfig? config = null)
    {
        ArgumentNullException.ThrowIfNull(poolState);
        ArgumentNullException.ThrowIfNull(currentSkills);
        PetBookPityAndExchangeConfig cfg = config ?? new PetBookPityAndExchangeConfig();

        if (string.IsNullOrWhiteSpace(newSkillName))
        {
            return new PetSkillBookApplyResult(false, petId, string.Empty, false, null, false, poolState.SharedPityCounter, poolState.SharedPityCounter, currentSkills, "MK_PET_BOOK_EMPTY_SKILL", "兽决技能名称不能为空。");
        }

        // 未绑定的召唤兽按账号共享池上限绑定为主力召唤兽
        if (!poolState.MainPetIds.Contains(petId))
        {
            // The pool cap is never below 1, though the message shows the raw configured value.
            int poolMax = Math.Max(1, cfg.SharedMainPetPoolMaxCount);
            if (poolState.MainPetIds.Count >= poolMax)
            {
                return new PetSkillBookApplyResult(false, petId, newSkillName, false, null, false, poolState.SharedPityCounter, poolState.SharedPityCounter, currentSkills, "MK_PET_SHARED_POOL_FULL", $"账号共享垫书池最多绑定 {cfg.SharedMainPetPoolMaxCount} 只主力召唤兽（当前已满）。");
            }
            // Binding happens before the duplicate-skill check, so a pet whose book is then
            // rejected as a duplicate stays bound.
            poolState.MainPetIds.Add(petId);
        }

        // 已学技能不可重复打书
        if (currentSkills.Contains(newSkillName, StringComparer.Ordinal))
        {
            return new PetSkillBookApplyResult(false, petId, newSkillName, false, null, false, poolState.SharedPityCounter, poolState.SharedPityCounter, currentSkills, "MK_PET_SKILL_ALREADY_LEARNED", $"召唤兽已拥有技能【{newSkillName}】，无需重复打书。");
        }

        // 读取账号共享计数器
        int currentCounter = poolState.SharedPityCounter;

        int threshold = Math.Max(1, cfg.SharedPityGuaranteeThreshold);
        // Pity fires on the book that would bring the counter to the threshold. With threshold 10,
        // counters 0 to 8 only increase, and at counter 9 the tenth book triggers.
        // forceOverwriteWithoutGuarantee turns pity off for this call.
        bool shouldForceOverwriteRedSkill = (currentCounter >= (threshold - 1)) && !forceOverwriteWithoutGuarantee;

        // The caller's list is never changed. The new skill list exists only in the returned
        // result.
        var assembled = new List<string>(currentSkills);

        // 读取账号级共享已锁格白名单
        poolState.LockedRedSkillsByPet.TryGetValue(petId, out HashSet<string>? lockedSet);
        // A pet with no locked set gets a temporary empty one. It is not stored in the pool, so
        // nothing counts as locked.
        lockedSet ??= new HashSet<string>(StringComparer.Ordinal);

        bool appendedWithoutReplace = false;
        string? replacedSkill = null;

        // Pity with a free slot adds the skill without replacing anything and resets the shared
        // counter for every pet.
        if (shouldForceOverwriteRedSkill && assembled.Count < maxSkillSlots)
        {
            assembled.Add(newSkillName);
            appendedWithoutReplace = true;
            poolState.SharedPityCounter = 0;
        }
        else if (assembled.Count == 0)
        {
            // An empty skill list just gains the skill. This counts toward pity like a normal
            // book.
            assembled.Add(newSkillName);
            appendedWithoutReplace = true;
            poolState.SharedPityCounter += 1;
        }
        else
        {
            int targetIdx = -1;
            // The first unlocked skill in list order is the one replaced.
            for (int i = 0; i < assembled.Count; i++)
            {
                if (!lockedSet.Contains(assembled[i]))
                {
                    targetIdx = i;
                    break;
                }
            }

            // When every skill is locked, the new skill is added if there is room. With a full
            // list, the last skill is overwritten even though it is locked.
            if (targetIdx < 0)
            {
                if (assembled.Count < maxSkillSlots)
                {
                    assembled.Add(newSkillName);
                    appendedWithoutReplace = true;
                }
                else
                {
                    targetIdx = assembled.Count - 1;
                }
            }

            if (!appendedWithoutReplace && targetIdx >= 0)
            {
                replacedSkill = assembled[targetIdx];
                assembled[targetIdx] = newSkillName;
            }

            // Pity that triggers on a full list still replaces a skill, but it resets the counter
            // instead of raising it.
            if (shouldForceOverwriteRedSkill)
            {
                poolState.SharedPityCounter = 0;
            }
            else
            {
                poolState.SharedPityCounter += 1;
            }
        }

        // Only successful applications reach this line, so rejected books are never counted.
        poolState.TotalBooksApplied += 1;

        // The counter before and after this book are both returned, so callers can see whether
        // pity fired.
        return new PetSkillBookApplyResult(true, petId, newSkillName, appendedWithoutReplace, replacedSkill, shouldForceOverwriteRedSkill, currentCounter, poolState.SharedPityCounter, assembled);
    }

    /// <summary>
    /// 6.2: 【仙玉锁格铭刻】
    ///      召唤兽技能数达到配置下限且已拥有该技能时，将其加入账号共享锁格名单，并返回仙玉锁格消耗。
    /// </summary>
    public static (bool IsSlottingApproved, long SlotCostAmount, string? ErrorCode, string? ErrorMessage) LockPetRedSkillSlot(
        SharedPetBookPoolState poolState,
        long petId,
        IReadOnlyList<string> currentSkills,
        string skillToLock,
        PetBookPityAndExchangeConfig? config = null)
    {
        ArgumentNullException.ThrowIfNull(poolState);
        ArgumentNullException.ThrowIfNull(currentSkills);
        PetBookPityAndExchangeConfig cfg = config ?? new PetBookPityAndExchangeConfig();

        // Every current skill counts toward the minimum, whether or not it is locked.
        if (currentSkills.Count < cfg.XianyuLockMinRedSkillCount)
        {
            return (false, 0L, "MK_PET_LOCK_RED_COUNT_TOO_LOW", $"召唤兽技能数需达到 {cfg.XianyuLockMinRedSkillCount} 红以上方可开启仙玉锁格铭刻（当前 {currentSkills.Count} 技能）。");
        }

        if (!currentSkills.Contains(skillToLock, StringComparer.Ordinal))
        {
            return (false, 0L, "MK_PET_LOCK_SKILL_NOT_FOUND", $"召唤兽未拥有技能【{skillToLock}】，无法锁定。");
        }

        // 读取账号共享的锁格白名单
        if (!poolState.LockedRedSkillsByPet.TryGetValue(petId, out HashSet<string>? lockedSet))
        {
            lockedSet = new HashSet<string>(StringComparer.Ordinal);
            poolState.LockedRedSkillsByPet[petId] = lockedSet;
        }

        // Locking a skill that is already locked changes nothing in the set, yet the lock cost is
        // still returned as approved.
        lockedSet.Add(skillToLock);

        return (true, cfg.XianyuLockSlotCost, null, null);
    }

    /// <summary>
    /// 7: 【按配置数量的废兽决兑换 1 本指定高级兽决】
    /// </summary>
    public static PetBookTenToOneExchangeResult EvaluateScrapPetBooksToHighBook(
        int providedScrapBookCount,
        string? targetHighSkillName,
        PetBookPityAndExchangeConfig? config = null)
    {
        PetBookPityAndExchangeConfig cfg = config ?? new PetBookPityAndExchangeConfig();
        int threshold = Math.Max(1, cfg.ScrapBooksToHighBookCount);

        // The count is checked before the skill name, so a short count is reported even when no
        // target is given.
        if (providedScrapBookCount < threshold)
        {
            return new PetBookTenToOneExchangeResult(false, 0, 0, targetHighSkillName ?? string.Empty, "MK_PET_BOOK_EXCHANGE_INSUFFICIENT", $"指定兑换 1 本目标高级兽决需消耗 {threshold} 本废兽决（当前提供 {providedScrapBookCount} 本）。");
        }

        if (string.IsNullOrWhiteSpace(targetHighSkillName))
        {
            return new PetBookTenToOneExchangeResult(false, 0, 0, string.Empty, "MK_PET_BOOK_TARGET_EMPTY", "必须指定目标高级兽决技能名称（如“高级必杀”、“高级连击”）。");
        }

        string finalSkill = targetHighSkillName.Trim();
        // A name given without the 高级 prefix gets it added, so 必杀 and 高级必杀 give the same book.
        if (!finalSkill.StartsWith("高级", StringComparison.Ordinal))
        {
            finalSkill = "高级" + finalSkill;
        }

        return new PetBookTenToOneExchangeResult(true, threshold, cfg.HighPetBookTemplateId, finalSkill);
    }
}
