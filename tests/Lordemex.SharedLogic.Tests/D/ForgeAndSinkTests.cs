/*
 * xUnit tests for the forge, material conversion, peak-snapshot, shared pet-book pool, eight-gem
 * synthesis, ceiling-shop and cooking/repair rules. Most checks call a static rule method with
 * fixed inputs and assert either the result fields or the error code. Random paths are made
 * repeatable with a seeded Random or with the Draws class, which returns a fixed list of rolls.
 * The snapshot test and the shop test each reuse one state object across calls, so their asserts
 * depend on the order the calls are made in.
 */
using Lordemex.SharedLogic.MarketSinkProcess;
using Xunit;

namespace Lordemex.SharedLogic.Tests.D;

public class ForgeAndSinkTests
{
    [Fact]
    public void Forge_checks_book_template_and_iron_and_prices_the_forge()
    {
        // Sword and blade are accepted together and resolve to the weapon slot, while sword with
        // armour fails as a template mismatch further down.
        var ok = ForgeFiveRingAndPetBookRules.ValidateForgeAndEvaluateCost("剑", 120, 120, "刀", 120, isEnhancedForge: true, providedJingpoCatalystCount: 1);
        Assert.True(ok.IsValid, ok.ErrorMessage);
        Assert.Equal("武器", ok.SlotType);
        Assert.Equal(1, ok.RequiredJingpoCatalystCount);
        Assert.Equal(1_080_000L, ok.SilverCost);            // 120 x 120 x 50 x 1.5
        Assert.Equal(120, ok.StaminaCost);
        // Only the level values differ from the accepted call above (125/130/125 instead of 120s),
        // and that alone yields MK_FORGE_INVALID_BOOK.
        Assert.Equal("MK_FORGE_INVALID_BOOK", ForgeFiveRingAndPetBookRules.ValidateForgeAndEvaluateCost("剑", 125, 130, "剑", 125, false).ErrorCode);
        Assert.Equal("MK_FORGE_TEMPLATE_MISMATCH", ForgeFiveRingAndPetBookRules.ValidateForgeAndEvaluateCost("剑", 120, 120, "铠甲", 120, false).ErrorCode);
        // An enhanced forge that passes no catalyst count fails, since the required count of 1
        // seen above is not met.
        Assert.Equal("MK_FORGE_MISSING_JINGPO_CATALYST", ForgeFiveRingAndPetBookRules.ValidateForgeAndEvaluateCost("剑", 120, 120, "剑", 120, true).ErrorCode);
    }

    [Fact]
    public void Two_in_one_decompose_and_essence_exchange_turn_materials_into_the_next_step()
    {
        // Two level-60 pieces combine into a level-70 output, and sword with blade is again
        // accepted as a matching pair.
        var two = ForgeFiveRingAndPetBookRules.EvaluateBookOrIronTwoInOne(true, 60, 60, "剑", "刀");
        Assert.True(two.IsValid, two.ErrorMessage);
        Assert.Equal(70, two.OutputLevel);

        // At level 120, item 3001 breaks into 12 dust of template 22001 and 2 essence of template
        // 22003.
        var scrap = ForgeFiveRingAndPetBookRules.EvaluateScrapDecompose(3001, 120);
        Assert.Equal((22001, 12, 22003, 2), (scrap.GrowthDustTemplateId, scrap.GrowthDustCount, scrap.EssenceTemplateId, scrap.EssenceCount));
        // The isLingShi flag switches the dust template from 22001 to 22002.
        Assert.Equal(22002, ForgeFiveRingAndPetBookRules.EvaluateScrapDecompose(3001, 80, isLingShi: true).GrowthDustTemplateId);

        // Ten essences buy a book for the armour choice; it is reported as slot 衣服, and the
        // requested level 200 comes back as 150.
        var ess = ForgeFiveRingAndPetBookRules.EvaluateEssenceTenInOneExchange(10, false, "铠甲", 200);
        Assert.True(ess.IsValid);
        Assert.Equal((14001, "衣服", 150), (ess.GrantedBookTemplateId, ess.SelectedSlotType, ess.SelectedBookLevel));
        Assert.Equal("MK_ESSENCE_INSUFFICIENT", ForgeFiveRingAndPetBookRules.EvaluateEssenceTenInOneExchange(9, false, "铠甲").ErrorCode);
    }

    [Fact]
    public void Suit_dianhua_step_unlocks_the_snapshot_which_locks_rolls_back_and_round_trips_through_instance_json()
    {
        // A fresh state has nothing to lock or roll back, so both guards fail before any
        // refinement step has run.
        var state = new PeakSnapshotState();
        Assert.Equal("MK_PEAK_SNAPSHOT_NOT_READY", PeakSnapshotGuard.LockCurrentAsPeak(state).ErrorCode);
        Assert.Equal("MK_PEAK_NO_SNAPSHOT_TO_ROLLBACK", PeakSnapshotGuard.RollbackToPeak(state).ErrorCode);

        // With snapshotIntervalX 1, a single step is enough to allow a snapshot, and Random(3)
        // fixes which suit gets locked. The cost at level 120 is 1,000,000 silver.
        var step = ForgeFiveRingAndPetBookRules.ExecuteFiveRingRefinementStep(state, PeakSnapshotSystemKind.SuitDianhuaDynamic, 120, snapshotIntervalX: 1, rng: new Random(3));
        Assert.True(step.OpResult.CanSnapshot);
        Assert.Equal(1_000_000L, step.SilverCost);
        Assert.False(string.IsNullOrEmpty(step.LockedSuitName));
        Assert.True(PeakSnapshotGuard.LockCurrentAsPeak(state).Success);
        // The peak value is read after the lock, so the rollback below can be compared with
        // exactly what was locked.
        double peak = state.CurrentAttributes["套装加成评分"];

        // A second step with a different seed changes the current attributes, which gives the
        // rollback something to undo.
        ForgeFiveRingAndPetBookRules.ExecuteFiveRingRefinementStep(state, PeakSnapshotSystemKind.SuitDianhuaDynamic, 120, 1, rng: new Random(4));
        var back = PeakSnapshotGuard.RollbackToPeak(state);
        Assert.True(back.Success);
        Assert.Equal(peak, back.ActiveAttributes["套装加成评分"]);

        // The snapshot state is merged into existing instance JSON without dropping the durability
        // key. The parse then returns the ops count, one rollback and the locked peak.
        var json = PeakSnapshotGuard.WriteStateToInstanceJson("{\"durability\":80}", state);
        var parsed = PeakSnapshotGuard.ParseFromInstanceJson(json);
        Assert.Equal(state.TotalOpsCount, parsed.TotalOpsCount);
        Assert.Equal(1, parsed.RollbackCount);
        Assert.Equal(peak, parsed.LockedPeakSnapshot!["套装加成评分"]);
        Assert.Contains("\"durability\"", json);
        // Malformed JSON parses to an empty state with zero ops; it does not throw.
        Assert.Equal(0, PeakSnapshotGuard.ParseFromInstanceJson("{broken").TotalOpsCount);
    }

    [Fact]
    public void Shared_pet_book_pool_learns_refuses_repeats_and_a_sixth_pet_and_exchanges_scrap_books()
    {
        var pool = new SharedPetBookPoolState();
        // Pet 1 already knows 必杀 and learns 连击 from the pool.
        var r = ForgeFiveRingAndPetBookRules.ApplyPetSkillBookWithSharedPool(pool, 1, new[] { "必杀" }, "连击");
        Assert.True(r.IsValid, r.ErrorMessage);
        Assert.Contains("连击", r.UpdatedSkills);
        // A skill already in the pet's list is refused, and a whitespace-only skill name is
        // refused next.
        Assert.Equal("MK_PET_SKILL_ALREADY_LEARNED", ForgeFiveRingAndPetBookRules.ApplyPetSkillBookWithSharedPool(pool, 1, new[] { "连击" }, "连击").ErrorCode);
        Assert.Equal("MK_PET_BOOK_EMPTY_SKILL", ForgeFiveRingAndPetBookRules.ApplyPetSkillBookWithSharedPool(pool, 1, new[] { "必杀" }, " ").ErrorCode);
        // Pets 2 to 5 use the pool here, so after pet 1 this makes five pet ids, and a sixth id is
        // then refused as full.
        for (long pet = 2; pet <= 5; pet++)
            ForgeFiveRingAndPetBookRules.ApplyPetSkillBookWithSharedPool(pool, pet, Array.Empty<string>(), "吸血");
        Assert.Equal("MK_PET_SHARED_POOL_FULL", ForgeFiveRingAndPetBookRules.ApplyPetSkillBookWithSharedPool(pool, 6, Array.Empty<string>(), "吸血").ErrorCode);

        var eight = new[] { "a", "b", "c", "d", "e", "f", "g", "h" };
        // With eight skills the red-slot lock is approved, and the lock for b is priced at 500. A
        // one-skill list is refused as too low.
        Assert.Equal((true, 500L), (ForgeFiveRingAndPetBookRules.LockPetRedSkillSlot(pool, 1, eight, "a").IsSlottingApproved, ForgeFiveRingAndPetBookRules.LockPetRedSkillSlot(pool, 1, eight, "b").SlotCostAmount));
        Assert.Equal("MK_PET_LOCK_RED_COUNT_TOO_LOW", ForgeFiveRingAndPetBookRules.LockPetRedSkillSlot(pool, 1, new[] { "a" }, "a").ErrorCode);

        // Ten scrap books exchange for high book 11006, while nine are insufficient.
        var ex = ForgeFiveRingAndPetBookRules.EvaluateScrapPetBooksToHighBook(10, "高级必杀");
        Assert.Equal((true, 11006), (ex.IsValid, ex.GrantedHighBookTemplateId));
        Assert.Equal("MK_PET_BOOK_EXCHANGE_INSUFFICIENT", ForgeFiveRingAndPetBookRules.EvaluateScrapPetBooksToHighBook(9, "高级必杀").ErrorCode);
    }

    [Fact]
    public void Eight_gem_synthesis_steps_need_sub_stones_from_grade_12_and_sum_from_grade_1()
    {
        // Gem 14022 at grade 1 steps to grade 2 using 2 main gems and 5,000 silver.
        var step = EightGemSynthesisRules.EvaluateStepSynthesis(14022, 1);
        Assert.True(step.IsValid, step.ErrorMessage);
        Assert.Equal((2, 2, 5_000L), (step.TargetGrade, step.RequiredMainGemCount, step.SilverCost));
        // The grade-11 step needs a sub stone; passing sub gem 14023 at grade 11, count 1, makes
        // the same step valid.
        Assert.Equal("MK_GEM_SUB_STONE_MISSING", EightGemSynthesisRules.EvaluateStepSynthesis(14022, 11).ErrorCode);
        Assert.True(EightGemSynthesisRules.EvaluateStepSynthesis(14022, 11, 14023, 11, 1).IsValid);
        // Gem 14001 is outside the core eight, and grade 20 is out of range.
        Assert.Equal("MK_GEM_NOT_IN_CORE_EIGHT", EightGemSynthesisRules.EvaluateStepSynthesis(14001, 1).ErrorCode);
        Assert.Equal("MK_GEM_GRADE_OUT_OF_RANGE", EightGemSynthesisRules.EvaluateStepSynthesis(14022, 20).ErrorCode);

        // Reaching grade 4 takes 2 × 2 × 2 = 8 grade-1 gems. The expected silver reads as four
        // steps at 5,000, two at 10,000 and one at 20,000.
        var sum = EightGemSynthesisRules.ComputeCumulativeRequirementFromGrade1(4);
        Assert.Equal((8L, 5_000L * 4 + 10_000L * 2 + 20_000L), (sum.BaseGrade1Demand, sum.TotalSilverCost));
    }

    [Fact]
    public void Ceiling_shop_price_rises_with_heat_stays_under_the_cap_and_cools_when_idle()
    {
        var shop = new DynamicCeilingShop();
        var t0 = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
        long before = shop.GetCurrentUnitPrice(14022, t0);
        var q = shop.RecordPurchase(14022, 50, t0);
        // 80000 × 1.35 = 108000 with no heat; each unit bought adds 2% of that (2160) until the
        // 200000 cap, first reached at a heat of 43, so the 50 units cost 6594480 + 7 × 200000.
        Assert.Equal((108_000L, 108_000L, 200_000L, 7_994_480L), (before, q.UnitPriceBeforePurchase, q.UnitPriceAfterPurchase, q.TotalSilverCost));
        Assert.True(q.IsBound);
        // A quantity of 0 is recorded as a purchase of 1.
        Assert.Equal(1, shop.RecordPurchase(14022, 0, t0).Quantity);
        // Two idle hours of decay bring the price back below the 200,000 reached after the
        // purchase.
        Assert.True(shop.AdvanceIdleTimeAndDecay(14022, TimeSpan.FromHours(2)) < q.UnitPriceAfterPurchase);
    }

    [Fact]
    public void Cooking_draws_three_times_per_action_and_repair_follows_its_three_tiers()
    {
        // Bands: reserve below 0.45, buff below 0.60, scrap above. The fifth draw is forced to
        // reserve (none yet); the sixth keeps its own roll, as a scrap was already drawn.
        var cook = CookingAndRepairRules.EvaluateCooking(2, rng: new Draws(0.5, 0.5, 0.9, 0.5, 0.5, 0.1));
        // Two actions give six draws at 40 vitality. The rolls map to buff, buff, scrap, buff,
        // forced reserve, reserve.
        Assert.Equal((2, 6, 40), (cook.ActionCount, cook.TotalDraws, cook.TotalVitalityCost));
        Assert.Equal(new[] { CookingOutcomeKind.GlobalBuff24h, CookingOutcomeKind.GlobalBuff24h, CookingOutcomeKind.ScrapDishItem,
                             CookingOutcomeKind.GlobalBuff24h, CookingOutcomeKind.ReserveSoupPool, CookingOutcomeKind.ReserveSoupPool },
                     cook.Draws.Select(d => d.OutcomeKind));
        // The two reserve draws together add 6,000 reserve HP.
        Assert.Equal((6_000L, "cook_buff_crit_1"), (cook.TotalReserveHpAdded, cook.LatestBuffId));
        // Zero actions is raised to one action.
        Assert.Equal(1, CookingAndRepairRules.EvaluateCooking(0).ActionCount);

        // A roll of 0.0 makes the normal silver repair succeed, restoring durability to the
        // maximum of 100 for 108,000 silver.
        var ok = CookingAndRepairRules.EvaluateRepair(EquipmentRepairTier.NormalSilver, 60, 90, 100, 0, fixedRollZeroToOne: 0.0);
        Assert.True(ok.RepairSucceeded);
        Assert.Equal((100.0, 108_000L), (ok.NewDurability, ok.SilverCost));
        // A failed normal repair at 2 prior fails locks normal repair. At 3, normal repair is
        // refused outright, but the xianyu express tier still works for 50.
        var fail = CookingAndRepairRules.EvaluateRepair(EquipmentRepairTier.NormalSilver, 60, 90, 100, 2, fixedRollZeroToOne: 0.99);
        Assert.False(fail.RepairSucceeded);
        Assert.True(fail.IsNormalRepairLockedAfter);
        Assert.Equal("MK_REPAIR_NORMAL_LOCKED", CookingAndRepairRules.EvaluateRepair(EquipmentRepairTier.NormalSilver, 60, 90, 100, 3).ErrorCode);
        Assert.Equal(50L, CookingAndRepairRules.EvaluateRepair(EquipmentRepairTier.XianyuExpress, 60, 90, 100, 3).XianyuCost);
        // The pearl tier is not allowed with a pearl level of 50, and any tier is refused when
        // durability is already at the maximum.
        Assert.False(CookingAndRepairRules.EvaluateRepair(EquipmentRepairTier.PearlSpecial, 60, 90, 100, 3, providedPearlLevel: 50).IsAllowed);
        Assert.Equal("MK_REPAIR_ALREADY_FULL", CookingAndRepairRules.EvaluateRepair(EquipmentRepairTier.XianyuExpress, 60, 100, 100, 0).ErrorCode);
    }

    /// <summary>Gives the rolls listed, in order.</summary>
    private sealed class Draws(params double[] rolls) : Random
    {
        /// <summary>
        /// Index of the next roll to hand out. A call past the end of the list throws
        /// IndexOutOfRangeException, so the list length also caps how many draws the code may make.
        /// </summary>
        private int _next;
        public override double NextDouble() => rolls[_next++];
    }
}
