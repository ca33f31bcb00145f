/*
 * Checks the chamber-of-commerce rules as pure functions with fixed inputs. It covers the startup
 * loan grant, interest accrual held to a daily cap, and repayment. It also covers the market fee
 * discount, the teahouse draw, sixth-man contract stats, purchase and rescue, and the penalty
 * after a PvE wipe, with refusals checked by their error codes.
 */
using Lordemex.SharedLogic.Interoperability;
using Lordemex.SharedLogic.MarketSinkProcess;
using Xunit;

namespace Lordemex.SharedLogic.Tests.D;

public class ChamberTests
{
    [Fact]
    public void Startup_loan_grants_both_tiers_caps_interest_and_repays_into_financial_literacy()
    {
        // Level 35 with no principal is granted 200,000 silver, which becomes the whole principal.
        var grant = ChamberOfCommerceRules.EvaluateLoanGrant(35, 0, false, false, false);
        Assert.True(grant.IsAllowed, grant.ErrorMessage);
        Assert.Equal((200_000L, 200_000L), (grant.GrantedSilverAmount, grant.NewTotalPrincipalSilver));
        // Level 5 is below the loan level.
        Assert.Equal("CHAMBER_LOAN_LEVEL_TOO_LOW", ChamberOfCommerceRules.EvaluateLoanGrant(5, 0, false, false, false).ErrorCode);
        // With 200,000 already owed and these flags set, no tier is left to grant.
        Assert.Equal("CHAMBER_LOAN_NO_AVAILABLE_TIER", ChamberOfCommerceRules.EvaluateLoanGrant(35, 200_000, true, true, false).ErrorCode);

        var day = ChamberOfCommerceRules.AccrueInterest(200_000, 0, 0, onlineMinutesDelta: 1000);
        Assert.Equal(3_000L, day.ActualOnlineInterestAdded);  // 10,000 raw, held to the daily cap
        Assert.True(day.HitDailyCap);

        // Level 60 repays 200,000 of principal plus 3,000 of interest, 203,000 in total, from
        // 500,000 held; 1,000 held is not enough.
        var repay = ChamberOfCommerceRules.EvaluateLoanRepayment(60, 200_000, 3_000, 500_000);
        Assert.True(repay.IsAllowed, repay.ErrorMessage);
        Assert.Equal(203_000L, repay.TotalRepaymentSilver);
        Assert.True(repay.UnlockedFinancialLiteracy);
        Assert.Equal("CHAMBER_INSUFFICIENT_SILVER_FOR_REPAY", ChamberOfCommerceRules.EvaluateLoanRepayment(60, 200_000, 3_000, 1_000).ErrorCode);
        // Financial literacy cuts a fee of 100 to 72.
        Assert.Equal(72L, ChamberOfCommerceRules.ComputeDiscountedMarketFee(100, hasFinancialLiteracy: true));
    }

    [Fact]
    public void Teahouse_draw_charges_silver_and_picks_a_buff_by_roll()
    {
        // A roll of 0.0 lands on Common at a cost of 15,000, and 0.99 lands on another tier. Level
        // 59 falls below the teahouse level that 60 meets.
        var common = ChamberOfCommerceRules.EvaluateTeahouseDraw(60, fixedRollZeroToOne: 0.0);
        Assert.True(common.IsAllowed, common.ErrorMessage);
        Assert.Equal(15_000L, common.SilverCost);
        Assert.Equal(ChamberBuffRarityTier.Common, common.RarityTier);
        Assert.NotEqual(ChamberBuffRarityTier.Common, ChamberOfCommerceRules.EvaluateTeahouseDraw(60, fixedRollZeroToOne: 0.99).RarityTier);
        Assert.Equal("CHAMBER_TEAHOUSE_LEVEL_TOO_LOW", ChamberOfCommerceRules.EvaluateTeahouseDraw(59).ErrorCode);
    }

    [Fact]
    public void Sixth_man_contract_is_bought_scaled_and_saves_a_critical_turn()
    {
        // A scaling ratio of 0.92 turns max HP 10,000 into 9,200.
        var stats = ChamberOfCommerceRules.ComputeSixthManHeroStats(60, 10_000, 1_000, 500, 300);
        Assert.Equal((0.92, 9_200L), (stats.AppliedScalingRatio, stats.ScaledMaxHp));

        // Level 35 buys this contract for 180,000 silver.
        var buy = ChamberOfCommerceRules.EvaluateContractPurchase(35, "contract_silver_swordsman");
        Assert.True(buy.IsAllowed, buy.ErrorMessage);
        Assert.Equal(("silver", 180_000L), (buy.CurrencyKey, buy.CostAmount));
        // An unknown contract id is refused even at level 99.
        Assert.Equal("CHAMBER_CONTRACT_NOT_FOUND", ChamberOfCommerceRules.EvaluateContractPurchase(99, "nope").ErrorCode);
        Assert.Equal("CHAMBER_PERMANENT_CONTRACT_ALREADY_OWNED", ChamberOfCommerceRules.EvaluateContractPurchase(99, "contract_xianyu_perm_swordsman", alreadyOwnsPermanentSameHero: true).ErrorCode);

        var contract = new SixthManRescueContractSnapshot("rc_1", 1, "hero_sixth_man_swordsman", "剑侠", 0.92, false, 1, DateTimeOffset.UtcNow);
        // At a ratio of 0.15 the rescue fires, prevents the wipe and uses up the one-time
        // contract, leaving no uses today. At 0.8 it doesn't fire, and with a null contract
        // nothing is prevented.
        var rescue = ChamberOfCommerceRules.EvaluateCriticalRescueTrigger(false, 0.15, 3, contract);
        Assert.True(rescue.Triggered && rescue.WipePrevented && rescue.ConsumedOneTimeContract);
        Assert.Equal(0, rescue.RemainingUsesTodayAfter);
        Assert.False(ChamberOfCommerceRules.EvaluateCriticalRescueTrigger(false, 0.8, 3, contract).Triggered);
        Assert.False(ChamberOfCommerceRules.EvaluateCriticalRescueTrigger(true, 0.1, 1, null).WipePrevented);
    }

    [Fact]
    public void PvE_wipe_penalty_takes_exp_silver_and_durability_above_level_30_only()
    {
        var items = new[] { new EquippedItemDurabilityInput("eq1", "武器", 80, 50.0, 100) };
        // At level 60 the wipe takes 50 exp, half a percent of 10,000, and all 1,000 silver.
        // Durability drops from 50 to 47, max durability drops from 100 to 98, and nothing is
        // destroyed.
        var hit = ChamberOfCommerceRules.EvaluatePvEWipePenalty(60, false, 10_000, 1_000, items);
        Assert.False(hit.IsExempt);
        Assert.Equal((50L, 1_000L), (hit.ExpDeducted, hit.SilverDeducted));
        Assert.Equal((47.0, 98), (hit.EquippedOutcomes[0].NewDurability, hit.EquippedOutcomes[0].NewDurabilityMax));
        Assert.False(hit.DestroyedAnyEquipment);

        // Level 29 is exempt, and durability stays at 50.
        var young = ChamberOfCommerceRules.EvaluatePvEWipePenalty(29, false, 10_000, 1_000, items);
        Assert.True(young.IsExempt);
        Assert.Equal(50.0, young.EquippedOutcomes[0].NewDurability);
        // The second argument exempts the player even at level 60, here with no items given.
        Assert.True(ChamberOfCommerceRules.EvaluatePvEWipePenalty(60, true, 10_000, 1_000).IsExempt);
    }
}
