/*
 * Tests the benchmark party profiles domain: snapshots by level, tier and lineup, the tier ladder
 * for one level, pet-skill trimming, knob-draft preview, apply and rollback with persisted
 * versions, the rejection of bad drafts, and health checks. Each test works on a temporary copy of
 * the shipped profiles file, so writes from applying or snapshotting stay out of the repository
 * data.
 */
using Lordemex.SharedLogic.DirectorBenchmark;
using Xunit;

namespace Lordemex.SharedLogic.Tests.F;

public class BenchmarkProfilesTests
{
    /// <summary>A temporary data root holding a copy of the shipped benchmark profiles.</summary>
    internal static TempRoot RootWithShippedProfiles()
    {
        var root = new TempRoot();
        Directory.CreateDirectory(Path.Combine(root.Path, "director"));
        File.Copy(Path.Combine(Repo.DataJson, "director", "benchmark_party_profiles.json"),
            Path.Combine(root.Path, "director", "benchmark_party_profiles.json"));
        return root;
    }

    [Fact]
    public void Party_snapshot_for_a_level_tier_and_lineup()
    {
        using var root = RootWithShippedProfiles();
        var domain = new BenchmarkProfilesConfigDomain(root.Path);

        // Level 250 is clamped to 200, "graduated" resolves to the tier "80_graduated", and the
        // unknown lineup "l02" falls back to the default.
        var snap = domain.ComputeBenchmarkPartySnapshot(250, "graduated", "l02");
        Assert.Equal((200, "80_graduated", BenchmarkProfilesConfigDomain.DefaultLineupKey), (snap.RequestedLevel, snap.TierKey, snap.LineupKey));
        Assert.Equal(5, snap.Members.Count);
        // The party total counts the pets' HP as well as the members'.
        Assert.Equal(snap.Members.Sum(m => m.MaxHp) + snap.Pets.Sum(p => p.MaxHp), snap.TotalPartyHp);
        Assert.StartsWith("200级[80分·单机准毕业档", snap.SummaryZh);

        var ladder = domain.ComputeAllTiersForLevel(69);
        Assert.Equal(BenchmarkProfilesConfigDomain.AllTierKeys, ladder.Select(s => s.TierKey));
        // The ladder lists every tier in their declared order, and each tier's party HP is
        // strictly higher than the one before.
        Assert.True(ladder.Zip(ladder.Skip(1)).All(p => p.First.TotalPartyHp < p.Second.TotalPartyHp));

        var ex = Assert.Throws<ArgumentException>(() => domain.ComputeBenchmarkPartySnapshot(69, "77_unknown"));
        Assert.Contains("未找到标准练度档位", ex.Message);
    }

    [Fact]
    public void Pet_skills_are_downgraded_and_one_per_family()
    {
        // "超级敏捷" is downgraded to "高级敏捷", and "超级必杀" is dropped because "高级必杀" already covers that
        // family.
        var skills = BenchmarkProfilesConfigDomain.TrimAndDowngradePetSkills(new[] { "超级敏捷", "高级必杀", "超级必杀", "月光" }, "phys", 3, 0);
        Assert.Equal(new[] { "高级敏捷", "高级必杀", "月光" }, skills);
    }

    [Fact]
    public async Task Profiles_preview_apply_and_roll_back_knob_drafts()
    {
        using var root = RootWithShippedProfiles();
        var domain = new BenchmarkProfilesConfigDomain(root.Path);
        const string draft = "{\"knobs\":{\"tier_70_gem_offset_from_cap\":2}}";

        var preview = domain.PreviewDiff(draft);
        Assert.True(preview.IsDraftValid, preview.HumanSummaryZh);
        Assert.Equal(new[] { "tier_70_gem_offset_from_cap" }, preview.ChangedKnobKeys);

        var applied = await domain.ApplyHotReloadAsync(draft, "qa");
        Assert.True(applied.Success, applied.ErrorMessage);
        // Applying bumps the patch version, and the old version is kept for rollback.
        Assert.Equal(("v1.0.0", "v1.0.1"), (applied.PreviousVersion, applied.ActiveVersion));
        Assert.Equal(2, domain.GetTierSpec("70")!.GemOffsetFromCap);

        Assert.True((await domain.RollbackAsync("v1.0.0")).Success);
        Assert.Equal(1, domain.GetTierSpec("70")!.GemOffsetFromCap);

        // A restarted domain finds v1.0.1 in its snapshot folder.
        var restarted = new BenchmarkProfilesConfigDomain(root.Path);
        Assert.True((await restarted.RollbackAsync("v1.0.1")).Success);
        Assert.Equal(2, restarted.GetTierSpec("70")!.GemOffsetFromCap);
        Assert.False((await restarted.RollbackAsync("v9.9.9")).Success);
    }

    [Theory]
    [InlineData("", "草稿 JSON 不能为空")]
    [InlineData("{\"tier_80_skill_level_delta\":\"5\"}", "必须为整数")]
    [InlineData("{\"tier_95_cultivation_ratio\":0.9}", "已锁定铁律")]
    [InlineData("{\"tier_80_equip_quality_mult\":1.5}", "高于上限")]
    public void Profiles_reject_bad_drafts(string draft, string expected)
    {
        using var root = RootWithShippedProfiles();
        var preview = new BenchmarkProfilesConfigDomain(root.Path).PreviewDiff(draft);
        Assert.False(preview.IsDraftValid);
        Assert.Contains(expected, preview.HumanSummaryZh);
    }

    [Fact]
    public void Profiles_health_is_clean_for_the_shipped_bundle_and_names_a_missing_tier()
    {
        using var root = RootWithShippedProfiles();
        var domain = new BenchmarkProfilesConfigDomain(root.Path);
        Assert.Empty(domain.CheckHealth().Issues);

        var bundle = domain.GetActiveBundleSnapshot();
        // The record copy removes one tier, and the health check must name that tier as missing.
        var broken = new BenchmarkProfilesConfigDomain(root.Path, bundle with { Tiers = bundle.Tiers.Where(t => t.TierKey != "86_cherished").ToList() });
        Assert.Contains(broken.CheckHealth().Issues, i => i.Code == "BP_MISSING_TIER" && i.TargetId == "86_cherished");
    }
}
