/*
 * xUnit tests for the market listing whitelist, the dual-track valves on listing and trade, the
 * one-way bank exchange, the xianyu pool draw and the no-recycle guards. Each check builds one
 * input, calls a static rule method and asserts the outcome or the exact error code. The theory
 * changes one field at a time from an otherwise accepted listing, so each row hits a single
 * refusal.
 */
using Lordemex.SharedLogic.Interoperability;
using Lordemex.SharedLogic.Market;
using Lordemex.SharedLogic.MarketSinkProcess;
using Xunit;

namespace Lordemex.SharedLogic.Tests.D;

public class MarketValveTests
{
    [Fact]
    public void Listing_whitelist_allows_by_category_or_name_and_refuses_mall_quest_excluded_and_banned_pets()
    {
        // Unparseable rules text falls back to default rules, and those defaults allow the
        // ordinary items checked next.
        var rules = MarketListingRules.Parse("not json");
        Assert.True(rules.IsItemAllowed(3001, 2, 5, null, "青铜剑"));
        // Item 4001 passes under the name 高级魔兽要诀.
        Assert.True(rules.IsItemAllowed(4001, 9, 0, null, "高级魔兽要诀"));
        // The tag 无级别限制 blocks an item that passes without it.
        Assert.False(rules.IsItemAllowed(3001, 2, 5, null, "青铜剑", new[] { "无级别限制" }));
        // Changing only the id to 20001 is enough to refuse the item.
        Assert.False(rules.IsItemAllowed(20001, 2, 5, null, "青铜剑"));
        Assert.False(rules.IsItemAllowed(3001, 2, 5, null, "青铜剑", isQuestItem: true));
        // Item 3002 with a value of 3 in the nullable argument is refused.
        Assert.False(rules.IsItemAllowed(3002, 1, 0, 3, "金创药"));
        // Default pet rules refuse the 神兽 rarity but allow mutated pets, until a config sets 禁变异
        // to true.
        Assert.False(rules.IsPetAllowed(isAdvanced: false, shenShouRarity: "神兽", isMutated: false));
        Assert.True(rules.IsPetAllowed(false, "", true));
        Assert.False(MarketListingRules.Parse("{\"召唤兽规则\":{\"禁变异\":true}}").IsPetAllowed(false, "", true));
    }

    [Fact]
    public void Listing_admission_accepts_a_silver_gem_in_its_corridor_and_counts_the_weekly_quota()
    {
        // A unit price of 85,000 sits inside the 64,000–96,000 corridor, and listing 3 units moves
        // used quota from 10 to 13, so the quota counts quantity.
        var r = DualTrackMarketValveRules.EvaluateListingAdmission(new MarketListingCandidateInput(
            1, "pool4_lv1_gem", 14022, 3, 85000, EconomyPoolTier.Pool4_ConsumableAndCosmetic, SellerUsedWeeklyQuota: 10));
        Assert.True(r.IsAllowed, r.ErrorMessage);
        Assert.Equal("silver", r.ServerLockedCurrency);
        Assert.Equal((64000L, 96000L), (r.CorridorMinUnitPrice, r.CorridorMaxUnitPrice));
        Assert.Equal((10, 13), (r.SellerWeeklyQuotaBefore, r.SellerWeeklyQuotaAfter));
    }

    /// <summary>
    /// Each row differs from the accepted listing above in one field. For example, 120,000 is above
    /// the 96,000 corridor top, and 49 used plus 3 goes past the weekly limit where 10 plus 3 did
    /// not.
    /// </summary>
    [Theory]
    [InlineData(EconomyPoolTier.Pool4_ConsumableAndCosmetic, true, 85000L, null, 0, "MK_VALVE1_ALREADY_BOUND_OR_NORECYCLE")]
    [InlineData(EconomyPoolTier.Pool2_EndgameBreakthroughBound, false, 85000L, null, 0, "MK_VALVE1_POOL1_OR_POOL2_FORBIDDEN")]
    [InlineData(EconomyPoolTier.Pool4_ConsumableAndCosmetic, false, 0L, null, 0, "MK_VALVE_INVALID_QUANTITY_OR_PRICE")]
    [InlineData(EconomyPoolTier.Pool4_ConsumableAndCosmetic, false, 85000L, "xianyu", 0, "MK_VALVE2_CLIENT_CURRENCY_TAMPERED")]
    [InlineData(EconomyPoolTier.Pool4_ConsumableAndCosmetic, false, 120000L, null, 0, "MK_VALVE2_PRICE_OUT_OF_7D_CORRIDOR")]
    [InlineData(EconomyPoolTier.Pool4_ConsumableAndCosmetic, false, 85000L, null, 49, "MK_VALVE2_WEEKLY_QUOTA_EXCEEDED")]
    public void Listing_admission_refuses_bound_pool2_bad_price_tampered_currency_and_quota(
        EconomyPoolTier tier, bool bound, long price, string? clientCurrency, int usedQuota, string code)
    {
        var r = DualTrackMarketValveRules.EvaluateListingAdmission(new MarketListingCandidateInput(
            1, "pool4_lv1_gem", 14022, 3, price, tier, IsBound: bound, ClientRequestedCurrency: clientCurrency, SellerUsedWeeklyQuota: usedQuota));
        Assert.False(r.IsAllowed);
        Assert.Equal(code, r.ErrorCode);
    }

    [Fact]
    public void Trade_settlement_taxes_the_seller_applies_both_discounts_and_binds_a_pool3_purchase()
    {
        // Literacy for player 7 is false on empty facts and turns true once the chamber tax-cut
        // buff flag is set.
        var facts = new PlayerFacts();
        Assert.False(DualTrackMarketValveRules.ResolveFinancialLiteracyFromFacts(7, facts));
        facts.Bools["buff.chamber_tax_cut"] = true;
        bool literacy = DualTrackMarketValveRules.ResolveFinancialLiteracyFromFacts(7, facts);
        Assert.True(literacy);

        var t = DualTrackMarketValveRules.EvaluateTradeSettlement(
            EconomyPoolTier.Pool3_CatchupSemiTradable, "pool3_semi_pet", 1000, 2, literacy, availableComradeLowTaxSlots: 1);
        Assert.Equal("xianyu", t.ServerLockedCurrency);
        Assert.Equal(2000L, t.GrossAmount);
        Assert.Equal(300L, t.BaseFeeAmount);                 // 15% xianyu track
        Assert.Equal(108L, t.FinalFeeAmount);                // 300 x 0.72 x 0.5
        Assert.Equal(1892L, t.SellerNetPayout);
        Assert.Equal(0, t.ComradeLowTaxSlotsAfter);
        Assert.True(t.BuyerOutputForceBound && t.BuyerOutputForceNoRecycle);
        Assert.Equal("sink.market_valves.fee_xianyu", t.FeeSinkId);
    }

    [Fact]
    public void Bank_exchanges_xianyu_to_silver_only_within_range()
    {
        // The source currency matches despite its capital letter, and 50 xianyu grants 50,000
        // silver.
        var ok = DualTrackMarketValveRules.EvaluateOneWayBankExchange("Xianyu", "silver", 50);
        Assert.True(ok.IsAllowed);
        Assert.Equal(50_000L, ok.GrantedSilverAmount);
        // Silver to xianyu is refused in either case, and 100,001 is past the allowed amount.
        Assert.Equal("MK_VALVE3_REVERSE_EXCHANGE_FORBIDDEN", DualTrackMarketValveRules.EvaluateOneWayBankExchange("silver", "xianyu", 50).ErrorCode);
        Assert.Equal("MK_VALVE3_EXCHANGE_AMOUNT_OUT_OF_RANGE", DualTrackMarketValveRules.EvaluateOneWayBankExchange("xianyu", "silver", 100_001).ErrorCode);
    }

    [Fact]
    public void Xianyu_pool_ten_draw_hits_hard_pity_and_binds_every_output()
    {
        // Starting from a pity counter of 25 with every roll 0.0, the ten draws cost 900 and at
        // least one of them triggers hard pity on the rare target.
        var r = DualTrackMarketValveRules.EvaluateXianyuPoolDraw("pool_xianyuan_wheel", 10, currentPityCounter: 25, fixedRollZeroToOne: 0.0);
        Assert.True(r.IsAllowed, r.ErrorMessage);
        Assert.Equal(900L, r.XianyuCost);
        Assert.Equal(10, r.Outcomes.Count);
        Assert.True(r.AllOutputsBound);
        Assert.Contains(r.Outcomes, o => o.TriggeredHardPity && o.IsRareTarget);
        Assert.Equal("MK_XIANYU_POOL_NOT_FOUND", DualTrackMarketValveRules.EvaluateXianyuPoolDraw("pool_none", 1).ErrorCode);
        // A count of 5 is refused, while 1 and 10 are accepted counts in these calls.
        Assert.Equal("MK_XIANYU_POOL_INVALID_DRAW_COUNT", DualTrackMarketValveRules.EvaluateXianyuPoolDraw("pool_xianyuan_wheel", 5).ErrorCode);
    }

    [Fact]
    public void Recycle_guards_refuse_norecycle_equipment_and_pets()
    {
        Assert.True(DualTrackMarketValveRules.EvaluateDecomposeRecycleGuard(3001, 80, isNoRecycleLocked: false).IsValid);
        // The same decompose is valid or refused depending only on the no-recycle lock flag.
        Assert.False(DualTrackMarketValveRules.EvaluateDecomposeRecycleGuard(3001, 80, isNoRecycleLocked: true).IsValid);
        Assert.True(DualTrackMarketValveRules.EvaluatePetSynthesisRecycleGuard(1, false, 2, false).IsAllowed);
        var blocked = DualTrackMarketValveRules.EvaluatePetSynthesisRecycleGuard(1, false, 2, true);
        Assert.True(blocked.BlockedByNoRecycle);
        Assert.Equal("MK_PET_SYNTHESIS_NORECYCLE_LOCKED", blocked.ErrorCode);
    }
}
