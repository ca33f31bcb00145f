/*
 * Tests the config release path end to end against a throwaway data root. The director self domain
 * previews, applies and rolls back knob drafts, and each apply saves a versioned snapshot that a
 * fresh domain instance finds on disk. The snapshot store, DataPathResolver, is also tested
 * directly: saving, loading and listing, and refusing paths or version names that would leave the
 * root.
 */
using Lordemex.SharedLogic.ConfigRelease;
using Xunit;

namespace Lordemex.SharedLogic.Tests.F;

public class ConfigReleaseTests
{
    [Fact]
    public async Task Director_self_domain_previews_applies_and_rolls_back_its_knobs()
    {
        using var root = new TempRoot();
        var domain = new DirectorSystemSelfDomain(root.Path);

        // The preview draft wraps the knob in a "knobs" object while the apply at 19 passes a flat
        // object; both forms are expected to be accepted.
        var preview = domain.PreviewDiff("{\"knobs\":{\"daily_full_reward_cap\":40}}");
        Assert.True(preview.IsDraftValid);
        Assert.Equal(new[] { "daily_full_reward_cap" }, preview.ChangedKnobKeys);

        var applied = await domain.ApplyHotReloadAsync("{\"daily_full_reward_cap\":40}", "qa");
        Assert.True(applied.Success);
        // With no earlier snapshots, the first apply is expected to take v1.0.1, which makes
        // v1.0.0 the starting version.
        Assert.Equal("v1.0.1", applied.ActiveVersion);
        Assert.True(DataPathResolver.TryLoadSnapshot("director_self", "v1.0.1", out var saved, root.Path));
        Assert.Contains("40", saved);

        // After a restart the version is found on disk; rolling back to v1.0.0 restores the default.
        var restarted = new DirectorSystemSelfDomain(root.Path);
        Assert.True((await restarted.RollbackAsync("v1.0.1")).Success);
        // Rolling back to the saved v1.0.1 on a new instance proves the value came from disk, not
        // from memory.
        Assert.Equal(40, Convert.ToInt32(restarted.GetCurrentKnobValues()["daily_full_reward_cap"]));
        Assert.True((await restarted.RollbackAsync("v1.0.0")).Success);
        // 30 is the default the domain starts with before any apply.
        Assert.Equal(30, Convert.ToInt32(restarted.GetCurrentKnobValues()["daily_full_reward_cap"]));
        // v1.0.1 is already saved by the first run, so the next apply takes a new number.
        Assert.Equal("v1.0.2", (await restarted.ApplyHotReloadAsync("{\"daily_full_reward_cap\":40}", "qa")).ActiveVersion);
    }

    /// <summary>
    /// The three cases are a locked knob, a value of 5 that is out of range, and a draft of
    /// whitespace only; each is matched by a fragment of the summary.
    /// </summary>
    [Theory]
    [InlineData("{\"double_point_merit_isolation\":false}", "违反铁律锁")]
    [InlineData("{\"daily_full_reward_cap\":5}", "daily_full_reward_cap")]
    [InlineData("   ", "草稿 JSON 不能为空")]
    public void Director_self_domain_rejects_locked_out_of_range_and_blank_drafts(string draft, string expected)
    {
        using var root = new TempRoot();
        var preview = new DirectorSystemSelfDomain(root.Path).PreviewDiff(draft);
        Assert.False(preview.IsDraftValid);
        Assert.Contains(expected, preview.HumanSummaryZh);
    }

    [Fact]
    public void Data_path_resolver_stores_lists_and_guards_snapshots()
    {
        using var root = new TempRoot();
        DataPathResolver.SaveSnapshot("demo", "v1", "{\"a\":1}", "qa", "first", root.Path);
        DataPathResolver.SaveSnapshot("demo", "v2", "{\"a\":2}", "qa", "second", root.Path);

        Assert.True(DataPathResolver.TryLoadSnapshot("demo", "v2", out var json, root.Path));
        Assert.Equal("{\"a\":2}", json);
        Assert.Equal(new[] { "v1", "v2" }, DataPathResolver.ListSnapshots("demo", root.Path).Select(s => s.Version).OrderBy(v => v));
        // A relative path with forward slashes is expected to resolve under the given root with
        // the platform separator.
        Assert.Equal(Path.Combine(root.Path, "director", "x.json"), DataPathResolver.ResolveServerDataPath("director/x.json", root.Path));

        // A path that climbs out of the root throws InvalidOperationException, while a version
        // containing a slash throws ArgumentException.
        Assert.Throws<InvalidOperationException>(() => DataPathResolver.ResolveServerDataPath("../outside.json", root.Path));
        Assert.Throws<ArgumentException>(() => DataPathResolver.SaveSnapshot("demo", "v/3", "{}", customRoot: root.Path));
    }
}
