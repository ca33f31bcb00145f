/*
 * Tests that the shipped story, meridian and NPC seed files load into their config domains, that
 * hot reloads are all-or-nothing, and how reincarnation and zodiac-ring catalogs are scored and
 * validated. The loaders return the counts they added, which are checked against what the domains
 * then hold.
 */
using Lordemex.SharedLogic.ProgressionProcess;
using Lordemex.SharedLogic.QuestProcess;
using Lordemex.SharedLogic.WorldProcess;
using Xunit;

namespace Lordemex.SharedLogic.Tests.E;

public class SeedDomainTests
{
    [Fact]
    public async Task Shipped_story_and_npc_seeds_load_into_their_domains()
    {
        var narrative = new QuestNarrativeConfigDomain();
        // The pair counts main-story entries and the second seed set, whose entries include keys
        // such as "meridian.du.1".
        Assert.Equal((4, 2), await ReincarnationAndZodiacRules.LoadAllMainStoryAndYingshentuIntoDomainAsync(narrative));
        Assert.Equal(4, narrative.MainStory.Count);
        Assert.True(narrative.Meridians.ContainsKey("meridian.du.1"));

        var npcs = new WorldNpcsConfigDomain();
        Assert.Equal(2, await ReincarnationAndZodiacRules.LoadAllTriStateNpcsIntoDomainAsync(npcs));
        Assert.Equal(TriStateNpcMode.Quest, npcs.Profiles["1001_21"].Pages[1].Mode);
    }

    [Fact]
    public async Task A_rejected_hot_reload_leaves_the_domain_unchanged()
    {
        var narrative = new QuestNarrativeConfigDomain();
        // "gm" names the operator; a list holding one valid chapter id is accepted.
        Assert.True((await narrative.ApplyHotReloadAsync("[{\"id\":\"chapter.9\"}]", "gm")).Success);
        // One bad id in the batch rejects the whole batch, and the error names that id.
        var bad = await narrative.ApplyHotReloadAsync("[{\"id\":\"chapter.10\"},{\"id\":\"bogus.1\"}]", "gm");
        Assert.False(bad.Success);
        Assert.Contains("bogus.1", bad.ErrorMessage);
        // Only the chapter from the first reload remains, so nothing from the rejected batch was
        // applied.
        Assert.Single(narrative.MainStory);
        Assert.False((await narrative.ApplyHotReloadAsync("{", "gm")).Success);

        var npcs = new WorldNpcsConfigDomain();
        // An NPC with no id is rejected, and the domain stays empty.
        Assert.False((await npcs.ApplyHotReloadAsync("[{\"default_name\":\"无名\"}]", "gm")).Success);
        Assert.Empty(npcs.Profiles);

        var dir = Directory.CreateTempSubdirectory();
        Directory.CreateDirectory(Path.Combine(dir.FullName, "world_quest"));
        // A seed file that holds only "{}" makes the loader throw rather than load nothing
        // quietly.
        File.WriteAllText(Path.Combine(dir.FullName, "world_quest", "npc_tristate_ch0_ch3.json"), "{}");
        await Assert.ThrowsAsync<InvalidOperationException>(() => ReincarnationAndZodiacRules.LoadAllTriStateNpcsIntoDomainAsync(npcs, dir.FullName));
        dir.Delete(true);
    }

    [Fact]
    public void Reincarnation_bonus_is_capped_and_bad_catalogs_are_listed()
    {
        // No bonus through index 3, 0.02 at index 4, and a ceiling of 0.05 by index 9.
        Assert.Equal((0.0, 0.02, 0.05), (ReincarnationAndZodiacRules.ComputeDiminishingBonusRatio(3),
            ReincarnationAndZodiacRules.ComputeDiminishingBonusRatio(4), ReincarnationAndZodiacRules.ComputeDiminishingBonusRatio(9)));
        var manifest = new ReincarnationManifestCatalog { BonusCurveByReincarnationIndex = { new() { ReincarnationIndex = 4, StatBonusRatio = 0.09 } } };
        // The manifest's 0.09 is clamped to the same 0.05 ceiling.
        Assert.Equal(0.05, ReincarnationAndZodiacRules.ComputeDiminishingBonusRatio(4, manifest));
        var errors = ReincarnationAndZodiacRules.ValidateReincarnationManifest(manifest);
        Assert.Equal(2, errors.Count); // empty liquidation lists, curve above +5%
        Assert.Single(ReincarnationAndZodiacRules.ValidateReincarnationManifest(null!));

        var rings = new ZodiacStarRingsCatalog();
        for (int i = 1; i <= 12; i++)
            rings.Rings.Add(new ZodiacStarRingEntry { PillarIndex = i, RingId = "r" + i, HookId = i == 12 ? "h1" : "h" + i, ObtainedFlag = "ring.o" + i, EmbeddedFlag = "ring.e" + i });
        Assert.Single(ReincarnationAndZodiacRules.ValidateZodiacStarRingsCatalog(rings)); // duplicate hook id
        // Removing index 11 drops the ring with the duplicate hook, so the only remaining fault is
        // the count of 11.
        rings.Rings.RemoveAt(11);
        Assert.Single(ReincarnationAndZodiacRules.ValidateZodiacStarRingsCatalog(rings)); // only 11 rings
    }
}
