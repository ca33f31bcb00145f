/*
 * Checks the economy layer: loading shipped reward-table seeds and evaluating formula drops, pity
 * counters and the 16-slot wheel, and how item and pet drops land in a delta. It also tests the
 * resource catalog's pool binding, merit watergate and double-point rules, ledger aggregation into
 * a Sankey report, and the simulated 500-hour ledger and its profile scaling. The last checks are
 * blueprint validation after a JSON round trip and purchasing power priced from the ceiling-shop
 * file, whose test redirects the data root and so runs in a collection without parallelism.
 */
using System.Text.Json;
using Lordemex.SharedLogic.EconomyProcess;
using Lordemex.SharedLogic.Interoperability;
using Lordemex.SharedLogic.JsonProcess;
using Xunit;

namespace Lordemex.SharedLogic.Tests.D;

public class EconomyTests
{
    [Fact]
    public void Shipped_reward_seeds_load_into_the_domain_and_evaluate_formula_drops_and_the_wheel()
    {
        // Tables are absent until seeds are loaded, and a folder without seeds loads nothing.
        var domain = new EconomyRewardsConfigDomain();
        Assert.False(domain.TryGetTable("rt_zhuagui_ring_base", out _));
        Assert.False(domain.TryLoadDefaultSeeds(Path.GetTempPath()));
        Assert.True(domain.TryLoadDefaultSeeds(Path.Combine(Repo.Root, "server", "data")));
        // Lookup ignores case, so the table is found by its upper-case id.
        Assert.True(domain.TryGetTable("RT_ZHUAGUI_RING_BASE", out var table));

        // A fixed seed makes the draw repeatable, and a pity counter of 9 makes this roll the
        // tenth.
        var ctx = new RewardEvaluationContext { TeamAverageLevel = 60, RingIndex = 2, DeterministicSeed = 7, PityCounters = new Dictionary<string, int> { ["zhuagui_merit_pity"] = 9 } };
        var r = RewardTableEvaluator.Evaluate(table, ctx);
        Assert.Equal(12_000L, r.DirectDelta.CurrencyDeltas!["silver"]);    // 5000 + 100 x 60 + 500 x 2
        Assert.Equal(52_000L, r.DirectDelta.CurrencyDeltas["exp"]);
        Assert.Equal(42L, r.DirectDelta.CurrencyDeltas["merit"]);           // pity fires on the 10th roll
        Assert.Contains("zhuagui_merit_pity", r.TriggeredPityKeys);
        // Once pity fires, the key is listed and its counter returns to 0 in the updated counters.
        Assert.Equal(0, r.UpdatedPityCounters["zhuagui_merit_pity"]);
        Assert.NotNull(r.Wheel16Outcome);

        // Naming a slot id forces that slot, which yields one unbound item 14002.
        var forced = RewardTableEvaluator.DrawWheel16(table.Wheel16!, "zhuagui_w16_01");
        var iron = Assert.Single(forced.RewardDelta.ItemDeltas!);
        Assert.Equal((14002, 1, false), (iron.ItemTemplateId, iron.DeltaCount, iron.IsBound));
    }

    [Fact]
    public void Item_and_pet_drops_keep_their_meaning_and_a_wheel_needs_sixteen_slots()
    {
        var items = new List<EconomyItemDelta>();
        var pets = new List<EconomyPetDelta>();
        var spec = new ItemInstanceRollSpec { EquipmentIdentified = true, EquipmentQuality = "epic", GemLevelMin = 3, GemLevelMax = 3 };
        // An identified epic equipment drop with gem level fixed at 3 in a bound pool gives one
        // bound item. Its quality is stored in the instance meta, and it has no roll channel.
        RewardTableEvaluator.AppendDropToDelta("item", 3001, 0, EconomyPoolTier.Pool2_EndgameBreakthroughBound, spec, new Random(1), new(), items, pets);
        // A pet drop of 2 with this PetKind is marked as a variant and targets no existing pet.
        RewardTableEvaluator.AppendDropToDelta("pet", 501, 2, EconomyPoolTier.Pool1_CoreGrowthBound, new ItemInstanceRollSpec { PetKind = "变异" }, new Random(1), new(), items, pets);
        Assert.Equal((3001, 1, 3, true), (items[0].ItemTemplateId, items[0].DeltaCount, items[0].GemLevel, items[0].IsBound));
        Assert.Equal("epic", items[0].InstanceMeta![RewardTableEvaluator.MetaEquipmentQuality]);
        Assert.Null(items[0].EquipRollChannel);
        Assert.Equal((501, 2, true, null), (pets[0].PetTemplateId, pets[0].DeltaCount, pets[0].IsVariant, pets[0].TargetPetInstanceId));

        // Fifteen slots are one short of the sixteen a wheel needs, so the draw throws.
        var wheel = new Wheel16Config { WheelId = "w", Enabled = true, Slots = Enumerable.Range(0, 15).Select(i => new Wheel16SlotConfig { SlotIndex = i }).ToList() };
        Assert.Throws<InvalidOperationException>(() => RewardTableEvaluator.DrawWheel16(wheel));
    }

    [Fact]
    public void Resource_catalog_binds_by_pool_gates_merit_and_isolates_double_points()
    {
        // Silver defaults to pool 3.
        Assert.True(ResourceCatalog.TryGetMetadata("silver", out var silver));
        Assert.Equal(EconomyPoolTier.Pool3_CatchupSemiTradable, silver!.DefaultPoolTier);
        // An unknown key fails with a message that names it.
        Assert.False(ResourceCatalog.ValidatePoolBindingCompliance("no_such_key", EconomyPoolTier.Pool4_ConsumableAndCosmetic, null, out var why));
        Assert.Equal("未知的 ResourceKey: 'no_such_key'", why);
        // xianyu is refused as bound in pool 2, and exp is refused in pool 3.
        Assert.False(ResourceCatalog.ValidatePoolBindingCompliance("xianyu", EconomyPoolTier.Pool2_EndgameBreakthroughBound, true, out _));
        Assert.False(ResourceCatalog.ValidatePoolBindingCompliance("exp", EconomyPoolTier.Pool3_CatchupSemiTradable, null, out _));
        // Pool 1 forces the bound flag even when false is passed, while pool 4 is unbound by
        // default.
        Assert.True(ResourceCatalog.ResolveBoundFlag(EconomyPoolTier.Pool1_CoreGrowthBound, false));
        Assert.False(ResourceCatalog.ResolveBoundFlag(EconomyPoolTier.Pool4_ConsumableAndCosmetic));
        Assert.True(ResourceCatalog.IsCoreGemTemplate(14036));

        // Offering 100 merit with these inputs accepts 50 and denies 50. With 3 idle days and 0 as
        // the third argument, 70 are accepted.
        Assert.Equal((50L, 50L), (ResourceCatalog.EvaluateMeritWatergate(100, 10, 100).Accepted, ResourceCatalog.EvaluateMeritWatergate(100, 10, 100).Denied));
        Assert.Equal(70L, ResourceCatalog.EvaluateMeritWatergate(100, 10, 0, idleDays: 3).Accepted);

        // Doubling applies only to exp_pet; merit and silver stay at 100.
        Assert.Equal(200L, ResourceCatalog.ApplyDoublePointIsolation(100, "exp_pet", true));
        Assert.Equal(100L, ResourceCatalog.ApplyDoublePointIsolation(100, "merit", true));
        Assert.Equal(100L, ResourceCatalog.ApplyDoublePointIsolation(100, "silver", true));
    }

    [Fact]
    public void Ledger_entries_aggregate_into_a_balanced_sankey_report_per_asset()
    {
        var now = DateTimeOffset.UtcNow;
        // E builds an entry with account 1, balance 0, pool 3 and one shared timestamp, varying
        // only the fields that route it.
        EconomyLedgerEntry E(string id, string key, long delta, string domain, string source) =>
            new(id, 1, key, delta, 0, EconomyPoolTier.Pool3_CatchupSemiTradable, new EconomySourceContext(domain, source), now);
        // Only three silver entries count: the zero-delta entry and the exp entry are left out.
        var report = EconomySankeyAggregator.Aggregate(new[]
        {
            E("a", "silver", 8_000_000, "gp.daily.feizei", "R02"),
            E("b", "silver", -2_000_000, "market_sinks", "sink.gem.ceiling_shop"),
            E("c", "silver", -4_000_000, "market_sinks", "sink.cooking"),
            E("d", "silver", 0, "x", "y"),
            E("e", "exp", 999, "gp.daily.zhuagui", "R01"),
        });
        Assert.Equal("silver", report.AssetKey);
        // 8,000,000 in and 6,000,000 out leave 2,000,000 retained, which is a 75% drain rate, and
        // the books balance exactly.
        Assert.Equal((3, 8_000_000L, 6_000_000L, 2_000_000L), (report.MatchedRecordCount, report.TotalFaucetInflow, report.TotalSinkOutflow, report.NetRetention));
        Assert.Equal(75.0, report.DrainRatePct);
        Assert.True(report.IsLedgerBalancedPennyExact);
        // Source R02 maps to the feizei faucet node and the ceiling-shop sink to the
        // gem-and-ceiling node, while the retained silver links into the net-retention pool node.
        Assert.Equal(8_000_000L, report.FaucetNodes.Single(n => n.NodeId == "faucet.r02_feizei").Amount);
        Assert.Equal(2_000_000L, report.SinkNodes.Single(n => n.NodeId == "sink.gem_and_ceiling").Amount);
        Assert.Contains(report.Links, l => l.TargetNodeId == "pool.net_retention" && l.Amount == 2_000_000L);
    }

    [Fact]
    public void Sandbox_500h_ledger_scales_with_the_profile_keeps_running_balances_and_feeds_the_report()
    {
        var standard = EconomySankeyAggregator.BuildSimulated500hRecords();
        var hardcore = EconomySankeyAggregator.BuildSimulated500hRecords("hardcore_8h");
        Assert.Equal("sim500h_0001", standard[0].LedgerEntryId);
        var silver = standard.Where(r => r.ResourceKey == "silver").ToList();
        // The last silver balance equals the sum of all silver deltas, so running balances start
        // at zero.
        Assert.Equal(silver.Sum(r => r.DeltaAmount), silver[^1].BalanceAfter);

        var rs = EconomySankeyAggregator.AggregateRecords(standard, "silver", "sandbox_500h");
        var rh = EconomySankeyAggregator.AggregateRecords(hardcore, "silver", "sandbox_500h");
        Assert.True(rs.TotalFaucetInflow > 0 && rs.TotalSinkOutflow > 0);
        // Hardcore inflow is 1.45 times standard inflow, within a tolerance of one unit per record
        // to allow for rounding.
        Assert.Equal(Math.Round(rs.TotalFaucetInflow * 1.45), rh.TotalFaucetInflow, 0.0 + standard.Count);
        // Raising the daily_full_reward_cap knob to 60 raises silver inflow.
        var doubledCap = EconomySankeyAggregator.AggregateRecords(
            EconomySankeyAggregator.BuildSimulated500hRecords(knobOverrides: new Dictionary<string, double> { ["daily_full_reward_cap"] = 60 }), "silver");
        Assert.True(doubledCap.TotalFaucetInflow > rs.TotalFaucetInflow);
    }

    /// <summary>
    /// Builds the document this validator accepts in full. It has six plain items, a rare wheel
    /// item at index 6 and map items at 7 to 9. It also has 68 gameplay entries (64 of them
    /// combat), eight gates, 14 wheel entries summing to 100 percent, and three map chain entries.
    /// </summary>
    private static EconomyBlueprintDocument ValidBlueprint()
    {
        var doc = new EconomyBlueprintDocument();
        for (int i = 0; i < 6; i++) doc.Items.Add(new BlueprintItemDef { Name = $"物品{i}", Price = 50 });
        doc.Items.Add(new BlueprintItemDef { Name = "三界通用惊喜转盘", Price = 50, Rare = 1 });
        // The map items at indexes 7, 8 and 9 cost 15, 1800 and 8000.
        foreach (var p in new[] { 15.0, 1800, 8000 }) doc.Items.Add(new BlueprintItemDef { Name = $"宝图{p}", Price = p });
        for (int id = 1; id <= 68; id++)
        {
            // Entries 1 to 64 are combat and 65 to 68 are ticket, and each has three drop lists
            // holding one drop of item 6.
            doc.Gp.Add(new BlueprintGameplayEntry
            {
                Id = id, N = $"玩法{id}", K = id <= 64 ? "combat" : "ticket", V = [50, 50, 50],
                D = Enumerable.Range(0, 3).Select(_ => new List<BlueprintDropEntry> { new() { Layer = 0, ItemIdx = 6, Qty = 1 } }).ToList()
            });
        }
        // Gate g covers 10g to 10g+15, so neighbouring ranges overlap by 5.
        for (int g = 0; g < 8; g++) doc.Gates.Add(new BlueprintLevelGate { Code = $"G{g}", HLow = g * 10, HHigh = g * 10 + 15 });
        // Fourteen equal shares of 100/14 percent sum to 100 within rounding.
        for (int w = 0; w < 14; w++) doc.UniversalWheel.Add(new BlueprintUniversalWheelEntry { ItemIdx = 0, Pct = 100.0 / 14, Contrib = 50.0 / 14 });
        int[] ids = [4, 5, 68];
        for (int m = 0; m < 3; m++)
        {
            // Each map chain entry drops its own map item at 100%, with a contribution equal to
            // that item's price.
            double val = doc.Items[7 + m].Price;
            doc.MapChain.Add(new BlueprintMapChainEntry { Id = ids[m], Name = $"图{ids[m]}", Val = val, Rows = [new() { ItemIdx = 7 + m, Pct = 100, Contrib = val }] });
        }
        return doc;
    }

    [Fact]
    public void Blueprint_validates_after_a_compact_tuple_json_round_trip()
    {
        var json = JsonSerializer.Serialize(ValidBlueprint());
        // Drop entries serialize as compact arrays, and [0,6,1] is a layer-0, index-6, quantity-1
        // drop.
        Assert.Contains("[0,6,1]", json);
        var report = EconomyBlueprintValidator.Validate(JsonSerializer.Deserialize<EconomyBlueprintDocument>(json)!);
        // The error codes are joined into the message so a failed check shows them.
        Assert.True(report.IsHealthy, string.Join("; ", report.Errors.Select(e => e.Code)));
        Assert.Equal((68, 64, 8, 14, 3), (report.GameplayCount, report.CombatGameplayCount, report.GateCount, report.UniversalWheelCount, report.MapChainCount));
        // The wheel percentages sum to 100 within three decimal places.
        Assert.Equal(100.0, report.UniversalWheelProbSumPct, 3);
    }

    [Fact]
    public void Blueprint_reports_a_null_document_a_wrong_gameplay_count_and_a_bad_drop_index()
    {
        // A null document yields a single error.
        Assert.Equal("BP_DOCUMENT_NULL", Assert.Single(EconomyBlueprintValidator.Validate(null!).Errors).Code);
        var doc = ValidBlueprint();
        // Removing one entry leaves 67 gameplays, and index 99 lies past the ten items.
        doc.Gp.RemoveAt(67);
        doc.Gp[0].D[1].Add(new BlueprintDropEntry { ItemIdx = 99, Qty = 1 });
        var codes = EconomyBlueprintValidator.Validate(doc).Errors.Select(e => e.Code).ToList();
        Assert.Contains("BP_GP_COUNT_INVALID", codes);
        Assert.Contains("BP_DROP_ITEM_INDEX_OUT_OF_RANGE", codes);
        // A four-element array is not a valid drop entry and fails to deserialize.
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<BlueprintDropEntry>("[1,2,3,4]"));
    }
}

/// <summary>The purchasing-power test points the data root elsewhere, so it runs alone.</summary>
[CollectionDefinition("D data root override", DisableParallelization = true)]
public class DataRootOverrideCollection { }

[Collection("D data root override")]
public class PurchasingPowerTests
{
    [Fact]
    public void Purchasing_power_prices_level_1_gems_from_the_ceiling_shop_file()
    {
        // The shipped level-1 floor prices average to the 79375 fallback, so the test reads a copy
        // of the shipped file with the sun stone's floor raised by 64000.
        var root = Directory.CreateTempSubdirectory().FullName;
        // The temporary root mirrors the market_sinks folder layout.
        Directory.CreateDirectory(Path.Combine(root, "market_sinks"));
        var shipped = File.ReadAllText(Path.Combine(Repo.DataJson, "market_sinks", "gem_and_ceiling_shop.json"));
        // The replacement needs the shipped text's exact spacing. Without a match the floor prices
        // are left unchanged, and the unit-cost assertion below fails.
        File.WriteAllText(Path.Combine(root, "market_sinks", "gem_and_ceiling_shop.json"), shipped.Replace("\"floorPrice\": 100000", "\"floorPrice\": 164000"));
        // finally resets the override, so a throwing Calculate doesn't leave the data root
        // pointing at the temp folder.
        ConfigRelease.DataPathResolver.SetTestRootOverride(root);
        PurchasingPowerBreakdownDto r;
        // Level 0 and a NaN duration are passed in to see what the calculator substitutes for
        // them.
        try { r = EconomyPurchasingPowerCalculator.Calculate(new PurchasingPowerInputDto { Level = 0, Silver = 1_000_000, ReserveSilver = 0, DurationMinutes = double.NaN }); }
        finally { ConfigRelease.DataPathResolver.SetTestRootOverride(""); }

        // The inputs come back as level 69 in bracket 60, with a duration of 25 minutes.
        Assert.Equal((69, 60, 25.0), (r.Level, r.EquipBracketLevel, r.DurationMinutes));
        Assert.Equal(87_375.0, r.UnitCostLv1GemSilver);   // (635000 + 64000) / 8 level-1 gems; the non-gem good stays out
        Assert.Equal(500.0, r.CultivationExpEquivalent);
        // 1,000,000 silver buys about 11.44 level-1 gems at 87,375 each, rounded to two places.
        Assert.Equal(Math.Round(1_000_000 / 87_375.0, 2), r.LimitUpLv1GemCount);
        Assert.Equal(2_400_000L, r.HourlySilverEquivalent);
    }
}
