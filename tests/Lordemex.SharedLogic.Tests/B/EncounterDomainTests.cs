/*
 * Exercises the versioned encounter config domain: a bundle of unit templates, lineups and
 * encounters built from the shipped seed or a built-in bundle. The bundle can be health-checked,
 * diffed against a draft, hot-reloaded, rolled back by version name and extended by GM assembly.
 * Each successful reload or upsert moves the active version forward, and rollback restores an
 * earlier one.
 */
using System.Text.Json;
using Lordemex.SharedLogic.Battle.EncounterV2;
using Xunit;

namespace Lordemex.SharedLogic.Tests.B;

/// <summary>
/// xUnit does not run tests of one collection in parallel, which matters because Default is a
/// shared static instance.
/// </summary>
[Collection("B encounter statics")]
public class EncounterDomainTests
{
    /// <summary>
    /// Each test gets its own domain over a fresh built-in bundle, so reloads and upserts here act
    /// on that instance rather than on Default.
    /// </summary>
    private static EncounterConfigDomainV2 Builtin() => new(EncounterConfigDomainV2.BuildBuiltinSeedBundle());

    [Fact]
    public void Default_domain_merges_the_shipped_seed_and_companion_and_is_healthy()
    {
        // The shipped domain must hold both named encounters, the lineup the ghost encounter
        // points at, and exactly 13 unit templates.
        var domain = EncounterConfigDomainV2.Default;
        Assert.True(domain.TryGetEncounter("远古封妖.标准", out _));
        Assert.True(domain.TryGetEncounter("捉鬼.五鬼标准", out var zg));
        Assert.True(domain.TryGetLineup(zg.LineupId, out _));
        Assert.Equal(13, domain.UnitTemplates.Count);
        // Encounter ids that other parts of the library name come from the companion files.
        foreach (var id in new[] { "enc_zhuagui_ghost_king", "enc_soudache_patrol_boss",
                     GuixuAndDestinyAffixEvaluator.ResolveMizongFloor(30).EncounterId,
                     GuixuAndDestinyAffixEvaluator.SelectGuixuMirrorAndAffix(3).descriptor.EncounterId })
            Assert.True(domain.TryAssembleBattleLineup(id, new[] { 80 }, 5, out _, out _, out var slots, out _) && slots!.Count > 0, id);
        Assert.Empty(domain.CheckHealth().Issues);
        Assert.Empty(Builtin().CheckHealth().Issues);
        Assert.Contains("天雷斩", domain.GetFormalSkillSuggestions());
    }

    [Fact]
    public void Skill_references_are_checked_against_every_skill_source()
    {
        var domain = Builtin();
        // A whitespace id is reported as empty.
        Assert.False(domain.ValidateFormalSkillReference(" ", out var reason));
        Assert.Equal("技能 ID 为空", reason);
        // "-test" and "stub_" forms are refused even though "龙卷雨击" alone passes, and an unknown
        // name is refused with the name in the reason.
        Assert.False(domain.ValidateFormalSkillReference("龙卷雨击-test", out _));
        Assert.False(domain.ValidateFormalSkillReference("stub_test", out _));
        Assert.False(domain.ValidateFormalSkillReference("无名神功", out reason));
        Assert.Contains("无名神功", reason);
        Assert.True(domain.ValidateFormalSkillReference("普通攻击", out _));
        Assert.True(domain.ValidateFormalSkillReference("龙卷雨击", out _));
        Assert.True(domain.ValidateFormalSkillReference("天雷斩", out _));
        Assert.True(domain.ValidateFormalSkillReference("十方无敌", out _));

        var bundle = EncounterConfigDomainV2.BuildBuiltinSeedBundle();
        bundle.UnitTemplates.Add(new UnitTemplateV2 { UnitTemplateId = "bad", SkillIds = { "无名神功", "x-test" } });
        bundle.Encounters.Add(new EncounterDefV2 { EncounterId = "orphan", LineupId = "no_lineup" });
        var codes = new EncounterConfigDomainV2(bundle).CheckHealth().Issues.Select(i => i.Code).ToList();
        // One bad template and one orphan encounter give three distinct codes. They are
        // deduplicated and sorted, so repeats and order in Issues do not matter.
        Assert.Equal(new[] { "EN_LINEUP_MISSING", "EN_SKILL_NOT_FOUND", "EN_TEST_STUB_SKILL" }, codes.Distinct().OrderBy(c => c));
    }

    [Fact]
    public async Task Draft_preview_hot_reload_and_rollback()
    {
        var domain = Builtin();
        // The draft cuts the encounters from 2 to 1 and sets the HP knob to 1.5. The diff reports
        // both, with the knob written to three decimals.
        var draft = EncounterConfigDomainV2.BuildBuiltinSeedBundle() with
        {
            Knobs = new() { ["global_monster_hp_mult"] = 1.5 },
        };
        draft.Encounters.RemoveAt(1);
        var json = JsonSerializer.Serialize(draft);

        var diff = domain.PreviewDiff(json);
        Assert.True(diff.IsDraftValid);
        Assert.Contains(diff.ChangedKnobKeys, l => l.Contains("global_monster_hp_mult") && l.Contains("1.500"));
        Assert.Contains(diff.ChangedKnobKeys, l => l.StartsWith("敌群定义数量: 2 -> 1"));
        // An empty draft throws ArgumentException rather than giving an invalid diff.
        Assert.Throws<ArgumentException>(() => domain.PreviewDiff(""));

        // Applying moves the version from v1.0.0 to v1.0.1, updates CurrentOpsKnobs and drops the
        // removed encounter at once.
        var applied = await domain.ApplyHotReloadAsync(json, "gm");
        Assert.Equal(("v1.0.0", "v1.0.1"), (applied.PreviousVersion, applied.ActiveVersion));
        Assert.Equal(1.5, domain.CurrentOpsKnobs.GlobalMonsterHpMultiplier);
        Assert.False(domain.TryGetEncounter("远古封妖.标准", out _));

        // Rollback by name brings the removed encounter back, and an unknown version throws
        // KeyNotFoundException.
        var back = await domain.RollbackAsync("v1.0.0");
        Assert.Equal("v1.0.0", back.ActiveVersion);
        Assert.True(domain.TryGetEncounter("远古封妖.标准", out _));
        await Assert.ThrowsAsync<KeyNotFoundException>(async () => await domain.RollbackAsync("v9.9.9"));
        // Assert.Throws rather than ThrowsAsync: blank JSON must throw before any task is
        // returned.
        Assert.Throws<ArgumentException>(() => domain.ApplyHotReloadAsync(" ", "gm"));
    }

    [Fact]
    public void Seed_file_loading_keeps_the_active_bundle_when_the_file_is_empty()
    {
        var dir = Directory.CreateTempSubdirectory("B-seed-");
        try
        {
            var empty = Path.Combine(dir.FullName, "empty.json");
            // A seed with no encounters is not applied, so the version stays v1.0.0.
            File.WriteAllText(empty, """{"version":"v2.0.0","encounters":[]}""");
            var domain = Builtin();
            domain.LoadFromSeedFiles(empty);
            Assert.Equal("v1.0.0", domain.CurrentVersion);

            var one = Path.Combine(dir.FullName, "one.json");
            File.WriteAllText(one, """
                {"version":"v2.0.0","unit_templates":[{"unit_template_id":"u1","skill_ids":["龙卷雨击"],"archetype_id":"aoe_mage"}],
                 "lineups":[{"lineup_id":"l1","formation_name":"天覆","slots":[{"slot_index":1,"role":"Boss","unit_template_id":"u1"}]}],
                 "encounters":[{"encounter_id":"e1","lineup_id":"l1","scaling_mode":"FixedMap","fixed_level":89}]}
                """);
            // A seed with one unit, lineup and encounter replaces the active bundle and takes its
            // version.
            domain.LoadFromSeedFiles(one);
            Assert.Equal("v2.0.0", domain.CurrentVersion);
            Assert.True(domain.TryAssembleBattleLineup("e1", new[] { 30 }, 1, out _, out var lineup, out var slots, out var dtos));
            // FixedMap keeps level 89 despite the level list {30}. The name "天覆" comes back as
            // "天覆阵" on both the lineup and the slot DTO.
            Assert.Equal(("天覆阵", 89, "天覆阵"), (lineup!.FormationName, slots![0].Level, dtos[0].附加阵法));
        }
        finally { dir.Delete(true); }
    }

    [Fact]
    public void Gm_assembly_validates_then_adds_a_version_and_previews_levels()
    {
        var domain = Builtin();
        var unit = new UnitTemplateV2 { UnitTemplateId = "gm_u", DisplayName = "试炼妖", SkillIds = { "龙卷雨击" }, ArchetypeId = "aoe_mage" };
        var lineup = new EncounterLineupTemplateV2
        {
            LineupId = "gm_l",
            Slots = { new EncounterLineupSlotV2 { SlotIndex = 1, Role = SlotRole.Boss, UnitTemplateId = "gm_u" }, new EncounterLineupSlotV2 { SlotIndex = 2, UnitTemplateId = "fy_guard_seal" } },
        };
        // LineupId "ignored" is replaced by the lineup passed alongside, as saved.LineupId shows
        // below.
        var enc = new EncounterDefV2 { EncounterId = "gm_e", LineupId = "ignored" };

        // Each rejection must fail: an empty encounter id, a test-stub skill in a unit, and a slot
        // naming an unknown template, whose id appears in the message.
        Assert.False(domain.UpsertAssembledEncounter(enc with { EncounterId = "" }, lineup, new[] { unit }, persistCompanionFile: false).Success);
        Assert.False(domain.UpsertAssembledEncounter(enc, lineup, new[] { unit with { SkillIds = new() { "龙卷雨击-test" } } }, persistCompanionFile: false).Success);
        var unknownSlot = lineup with { Slots = new() { new EncounterLineupSlotV2 { SlotIndex = 3, UnitTemplateId = "nobody" } } };
        Assert.Contains("nobody", domain.UpsertAssembledEncounter(enc, unknownSlot, new[] { unit }, persistCompanionFile: false).ErrorMessage);

        // Draft preview works without saving, so slot 0 shows gm_u at the requested level 50.
        var preview = domain.PreviewDraftEncounterLevels(enc, lineup, new[] { unit }, new[] { 50 });
        Assert.Equal(("gm_u", 50), (preview[0].Slots[0].UnitTemplateId, preview[0].PreviewLevel));

        // A valid upsert succeeds and moves the version on to v1.0.2.
        var ok = domain.UpsertAssembledEncounter(enc, lineup, new[] { unit }, "gm", persistCompanionFile: false);
        Assert.True(ok.Success);
        Assert.Equal("v1.0.2", ok.ActiveVersion);
        // A blank-version reload after it skips the name v1.0.2, so the upserted version stays reachable.
        var reload = JsonSerializer.Serialize(EncounterConfigDomainV2.BuildBuiltinSeedBundle() with { Version = "" });
        Assert.Equal("v1.0.3", domain.ApplyHotReloadAsync(reload, "gm").Result.ActiveVersion);
        Assert.True(domain.RollbackAsync("v1.0.2").Result.Success);
        Assert.True(domain.TryGetEncounter("gm_e", out var saved));
        Assert.Equal("gm_l", saved.LineupId);
        // Previewing two levels gives two rows, and an unknown id throws. TryAssembleBattleLineup
        // returns false instead, with an empty DTO list rather than null.
        Assert.Equal(2, domain.PreviewEncounterLevels("gm_e", new[] { 30, 175 }).Count);
        Assert.Throws<KeyNotFoundException>(() => domain.PreviewEncounterLevels("no_such"));
        Assert.False(domain.TryAssembleBattleLineup("no_such", new[] { 30 }, 1, out _, out _, out _, out var none));
        Assert.Empty(none);
    }
}
