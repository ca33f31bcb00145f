/*
 * xUnit tests for the extraction mode: a config domain that clamps, refuses and rolls back hot
 * reloads, and a run evaluator that lays out a map from a seed and checks stealth and channels.
 * The run test mutates its instance states directly, so each step relies on the one before it.
 */
using Lordemex.SharedLogic.ExtractionProcess;
using Xunit;

namespace Lordemex.SharedLogic.Tests.E;

public class ExtractionTests
{
    [Fact]
    public async Task Config_domain_describes_checks_applies_refuses_and_rolls_back()
    {
        // The domain is given the temp directory as its base path.
        var domain = new ExtractionConfigDomain(Path.GetTempPath());
        var knobs = domain.GetKnobs();
        Assert.Equal(13, knobs.Count);
        Assert.Equal(480, knobs.Single(k => k.Key == "run_duration_seconds").DefaultValue);
        Assert.True(knobs.Single(k => k.Key == "forbid_raw_silver_drop").IronLawLocked);
        Assert.True(domain.CheckHealth().IsAllGreen);
        var seed = domain.CurrentVersion;

        // A run duration of 9999 is applied but clamped to 1800.
        var applied = await domain.ApplyHotReloadAsync("{\"rules\":{\"run_duration_seconds\":9999}}", "gm");
        Assert.True(applied.Success, applied.ErrorMessage);
        Assert.Equal(1800, domain.Config.Rules.RunDurationSeconds);
        var version = domain.CurrentVersion;
        // This draft is refused, and neither the chest count of 20 nor the current version
        // changes.
        Assert.False((await domain.ApplyHotReloadAsync("{\"initial_chest_count\":24}", "gm")).Success);
        Assert.Equal((20, version), (domain.Config.Rules.InitialChestCount, domain.CurrentVersion));

        // Turning off a knob locked by iron law makes the draft invalid with a single error, and
        // applying it fails too.
        var diff = domain.PreviewDiff("{\"forbid_raw_silver_drop\":false}");
        Assert.False(diff.IsDraftValid);
        Assert.Single(diff.ValidationErrors!);
        Assert.False((await domain.ApplyHotReloadAsync("{\"forbid_raw_silver_drop\":false}", "gm")).Success);
        Assert.False(domain.PreviewDiff(" ").IsDraftValid);

        // Rolling back to the seed version restores the 480 default, and an unknown version id
        // fails.
        Assert.True((await domain.RollbackAsync(seed)).Success);
        Assert.Equal(480, domain.Config.Rules.RunDurationSeconds);
        Assert.False((await domain.RollbackAsync("v-none")).Success);
    }

    [Fact]
    public void A_run_is_laid_out_by_seed_aggroes_patrols_and_channels_only_when_still()
    {
        var config = new ExtractionConfigDomain(Path.GetTempPath()).Config;
        // The same ids and seed 42 give identical chest positions in two separate states.
        var a = ExtractionStealthEvaluator.BuildInitialInstanceState(1, 7, 8, "normal_tomb", 42, config);
        var b = ExtractionStealthEvaluator.BuildInitialInstanceState(1, 7, 8, "normal_tomb", 42, config);
        Assert.Equal((20, 12, 3), (a.Chests.Count, a.Patrols.Count, a.Portals.Count));
        Assert.Equal(a.Chests.Select(c => c.Position), b.Chests.Select(c => c.Position));

        // Stepping onto a patrol's cell starts a battle, and chest search then throws while in
        // battle.
        ExtractionStealthEvaluator.MovePlayer(a, a.Patrols[0].Position);
        var step = ExtractionStealthEvaluator.StepStealthAndPatrols(a, config);
        Assert.True(step.BattleTriggered);
        Assert.True(a.IsInBattle);
        Assert.Throws<InvalidOperationException>(() => ExtractionStealthEvaluator.StartSearchChestChannel(a, a.Chests[0].ChestId, config.Rules, 0));

        // Clearing b's patrols removes any aggro, so the channel checks below are not cut short by
        // a battle.
        b.Patrols.Clear();
        Assert.Throws<InvalidOperationException>(() => ExtractionStealthEvaluator.StartSearchChestChannel(b, "no_chest", config.Rules, 0));
        var ch = ExtractionStealthEvaluator.StartSearchChestChannel(b, b.Chests[0].ChestId, config.Rules, 1000);
        // The channel does not complete at 1 ms in; it completes once the required duration has
        // passed.
        Assert.False(ExtractionStealthEvaluator.TryCompleteChannel(b, ExtractionChannelKind.SearchChest, 1001, out _));
        Assert.True(ExtractionStealthEvaluator.TryCompleteChannel(b, ExtractionChannelKind.SearchChest, 1000 + ch.RequiredDurationMs, out var none), none);

        ExtractionStealthEvaluator.StartExtractPortalChannel(b, b.Portals[0].PortalId, config.Rules, 0);
        // Moving one cell during an extraction channel breaks it, with a reason containing
        // player_moved.
        ExtractionStealthEvaluator.MovePlayer(b, new GridCoord(b.PlayerPosition.X + 1, b.PlayerPosition.Y));
        Assert.False(ExtractionStealthEvaluator.TryCompleteChannel(b, ExtractionChannelKind.ExtractPortal, 999999, out var why));
        Assert.Contains("player_moved", why);

        // Stepping to the run duration, converted to milliseconds, times the run out.
        var timeout = ExtractionStealthEvaluator.StepStealthAndPatrols(b, config, config.Rules.RunDurationSeconds * 1000);
        Assert.True(timeout.IsTimedOut);
    }
}
