/*
 * Tests the master hot-reload hub, which routes drafts to config domains by key. The hub is built
 * with only the benchmark profiles domain, yet lists director_self as well. An apply saves the
 * domain's whole bundle under the new version, so a second hub over a fresh domain can roll back
 * to it. The test also checks iron-law locks and how bad input fails.
 */
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.DirectorBenchmark;
using Lordemex.SharedLogic.Interoperability;
using Xunit;

namespace Lordemex.SharedLogic.Tests.F;

public class HotReloadHubTests
{
    [Fact]
    public async Task Hot_reload_hub_keeps_the_domain_snapshot_and_guards_iron_laws()
    {
        using var root = BenchmarkProfilesTests.RootWithShippedProfiles();
        var hub = new MasterConfigReloadService(new[] { new BenchmarkProfilesConfigDomain(root.Path) }, root.Path);
        // The hub lists director_self without being given it, after the domain it was passed.
        Assert.Equal(new[] { "benchmark_profiles", "director_self" }, hub.GetDomains().Select(d => d.DomainKey));

        var applied = await hub.ApplyHotReloadAsync("benchmark_profiles", "{\"knobs\":{\"tier_70_gem_offset_from_cap\":2}}", "qa");
        Assert.True(applied.Success, applied.ErrorMessage);
        // The domain's full bundle stands under the new version, so a restarted hub rolls back to it.
        Assert.True(DataPathResolver.TryLoadSnapshot("benchmark_profiles", applied.ActiveVersion, out var saved, root.Path));
        // The saved snapshot holds the "tiers" section as well as the single knob that changed.
        Assert.Contains("\"tiers\"", saved);
        var restartedDomain = new BenchmarkProfilesConfigDomain(root.Path);
        var restarted = new MasterConfigReloadService(new[] { restartedDomain }, root.Path);
        Assert.True((await restarted.RollbackAsync("benchmark_profiles", applied.ActiveVersion)).Success);
        // The fresh domain only reaches offset 2 through the rollback, since it was built before
        // the rollback ran.
        Assert.Equal(2, restartedDomain.GetTierSpec("70")!.GemOffsetFromCap);
        Assert.Contains(hub.ListHistoryVersions("benchmark_profiles"), s => s.Version == applied.ActiveVersion);

        var locked = await hub.ApplyHotReloadAsync("director_self", "{\"raid_forbid_sweep\":false}", "qa");
        Assert.False(locked.Success);
        Assert.Contains("违反铁律锁", locked.ErrorMessage);
        // A null draft fails through the result, but a blank domain key (142) throws
        // ArgumentException and an unknown key (143) throws KeyNotFoundException.
        Assert.False((await hub.ApplyHotReloadAsync("director_self", null, "qa")).Success);
        Assert.False(hub.PreviewDiff("director_self", " ").IsDraftValid);
        Assert.Throws<ArgumentException>(() => hub.PreviewDiff(" ", "{}"));
        Assert.Throws<KeyNotFoundException>(() => hub.PreviewDiff("nope", "{}"));
        Assert.Equal("global", hub.CheckGlobalHealth().DomainKey);
    }
}
