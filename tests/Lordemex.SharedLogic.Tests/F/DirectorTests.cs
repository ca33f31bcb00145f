/*
 * Tests two director tools. The headless TTK simulator is built on benchmark profiles loaded from
 * a root of shipped profiles and produces a report for an encounter. The gameplay catalog builds
 * all 26 gameplay cards from a health report and knob values, and builds a three-tier preview from
 * raw input.
 */
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.DirectorBenchmark;
using Lordemex.SharedLogic.Interoperability;
using Xunit;

namespace Lordemex.SharedLogic.Tests.F;

public class DirectorTests
{
    [Fact]
    public void Offline_ttk_report_runs_the_standard_tiers_against_a_seed_encounter()
    {
        using var root = BenchmarkProfilesTests.RootWithShippedProfiles();
        var sim = new HeadlessBenchmarkSimulator(new BenchmarkProfilesConfigDomain(root.Path));

        var report = sim.SimulateReport(new BenchmarkTtkRequestDto { EncounterId = "捉鬼.五鬼标准", Level = 0, BattleCount = 500 });
        Assert.Null(report.ErrorMessage);
        Assert.Equal((69, 200), (report.Level, report.BattleCount));
        // The tiers must appear in the same order as StandardTierKeys, not just as the same set.
        Assert.Equal(BenchmarkProfilesConfigDomain.StandardTierKeys, report.Tiers.Select(t => t.TierKey));
        Assert.All(report.Tiers, t => Assert.Contains(t.StatusColor, new[] { "red", "yellow", "green" }));

        // An unknown encounter does not throw; it is expected to yield a red report with an error
        // message and no tiers.
        var missing = sim.SimulateReport(new BenchmarkTtkRequestDto { EncounterId = "enc.none" });
        Assert.Equal("red", missing.OverallStatusColor);
        Assert.StartsWith("未能定位到有效敌群定义", missing.ErrorMessage);
        Assert.Empty(missing.Tiers);
    }

    [Fact]
    public void Gameplay_overview_lists_26_and_three_tier_preview_clamps_its_input()
    {
        var health = new HealthCheckReport("global", "1.0.0", Array.Empty<HealthCheckIssue>());
        // The knob is passed as the string "40", not a number, so the cards must convert numeric
        // strings.
        var items = DirectorGameplayCatalogPresets.BuildAll26Gameplays(health, new Dictionary<string, object> { ["daily_full_reward_cap"] = "40" });
        Assert.Equal(26, items.Count);
        // The distinct count guards against two presets sharing a GameplayId.
        Assert.Equal(26, items.Select(i => i.GameplayId).Distinct().Count());
        Assert.All(items, i => Assert.NotEmpty(i.StageCards));
        // The shipped blueprint replaces the built-in cards; the numeric-string knob reaches the generic cards.
        Assert.Equal("gameplays", items.Single(i => i.GameplayId == "gp.daily.zhuagui").DomainKey);
        Assert.Contains(items.SelectMany(i => i.StageCards).SelectMany(c => c.KnobCapsules), k => k.KnobKey == "daily_full_reward_cap" && k.FormattedValueZh == "40次");

        // A blank gameplay id, level 0 and star 20 are expected to become the default gameplay,
        // level 69 and star 9.
        var preview = DirectorGameplayCatalogPresets.BuildThreeTierPreview(" ", 0, 20);
        Assert.Equal(("gp.daily.zhuagui", 69, 9), (preview.GameplayId, preview.PreviewLevel, preview.PreviewStar));
        Assert.Equal(5, preview.EncounterUnits.Count);
        Assert.Equal(3, preview.MintComparisons.Count);
    }
}
