/*
 * Checks the encounter-v2 calculators against the shipped seed data and against hand-built inputs.
 * The tests cover lineup snapshots and their conversion to enemy DTOs, the multi-level preview,
 * and the archetype stat curve with loaded definitions. They also cover the floor, twin-revive,
 * mirror and opening-buff affix rules. The archetype test swaps the curve's static definitions and
 * restores them in a finally block, so this class and the gambit tests share the non-parallel
 * collection declared here.
 */
using System.Text.Json;
using Lordemex.SharedLogic.Battle.EncounterV2;
using Xunit;

namespace Lordemex.SharedLogic.Tests.B;

/// <summary>Tests that read or change the static encounter tables run one after another.</summary>
[CollectionDefinition("B encounter statics", DisableParallelization = true)]
public class EncounterStaticsCollection { }

[Collection("B encounter statics")]
public class EncounterTests
{
    /// <summary>
    /// Reads and deserializes the seed file on every call, so each test gets its own copy. A
    /// missing file throws from File.ReadAllText, while a document that is the literal null would
    /// pass the null-forgiving operator and only fail at first use.
    /// </summary>
    private static EncounterV2SeedBundle ShippedSeed() => JsonSerializer.Deserialize<EncounterV2SeedBundle>(
        File.ReadAllText(Path.Combine(Repo.DataJson, "encounters_v2", "encounters_seed.json")))!;

    [Fact]
    public void Six_layer_snapshots_of_the_shipped_seed_become_enemy_dtos()
    {
        var seed = ShippedSeed();
        // Single throws if the id is absent or repeated, so this also pins that the seed holds
        // exactly one encounter with this id.
        var enc = seed.Encounters.Single(e => e.EncounterId == "远古封妖.标准");
        var lineup = seed.Lineups.Single(l => l.LineupId == enc.LineupId);
        // ToDictionary throws on a repeated template id, which doubles as a uniqueness check on
        // the seed.
        var templates = seed.UnitTemplates.ToDictionary(t => t.UnitTemplateId);

        // With partySize 0 and two requested levels, the test expects four slots, all at 70 (the
        // first listed level). The forced protected candidate is expected in slot 4, which is
        // index 3.
        var solo = EncounterSixLayerCalculator.ComputeLineupSnapshots(enc, lineup, templates, new[] { 70, 71 }, partySize: 0, forceSpawnProtectedCandidate: true);
        Assert.Equal(new[] { 1, 2, 3, 4 }, solo.Select(s => s.SlotIndex));
        Assert.All(solo, s => Assert.Equal(70, s.Level));
        Assert.Equal(SlotRole.NeutralProtected, solo[3].Role);

        // With partySize 9 the lineup grows to ten slots. A forced level of 500 is expected to
        // come out as 175, the same ceiling the curve test shows when it evaluates level 999.
        var full = EncounterSixLayerCalculator.ComputeLineupSnapshots(enc, lineup, templates, new[] { 70 }, partySize: 9, forceLevel: 500);
        Assert.Equal(10, full.Count);
        Assert.All(full, s => Assert.Equal(175, s.Level));
        // Only an ordering is asserted, not exact hit points, so curve tuning can change without
        // breaking this line.
        Assert.True(full[0].MaxHp > full[1].MaxHp);

        // The formation name is expected only on the first DTO, alongside its leader variant and
        // first skill; the others get an empty string. Each DTO's Hp is expected to equal its
        // snapshot's MaxHp.
        var dtos = EncounterSixLayerCalculator.ToPartyBattleEnemyDtos(full, lineup.FormationName);
        Assert.Equal(("虎翼阵", "头领", "天雷斩"), (dtos[0].附加阵法, dtos[0].Variant, dtos[0].Skills[0]));
        Assert.Equal("", dtos[1].附加阵法);
        Assert.Equal(full[4].MaxHp, dtos[4].Hp);

        // A slot whose template is missing gets a stand-in on the high_phys curve.
        var missing = EncounterSixLayerCalculator.ComputeLineupSnapshots(enc, lineup, new Dictionary<string, UnitTemplateV2>(), new[] { 70 }, 1);
        Assert.Equal(("blood_boss", "high_phys"), (missing[0].ArchetypeId, missing[1].ArchetypeId));
    }

    [Fact]
    public void Multi_level_preview_covers_the_standard_levels()
    {
        var seed = ShippedSeed();
        var enc = seed.Encounters[0];
        var preview = EncounterSixLayerCalculator.GenerateMultiLevelPreview(enc, seed.Lineups.Single(l => l.LineupId == enc.LineupId),
            seed.UnitTemplates.ToDictionary(t => t.UnitTemplateId));
        // The test expects exactly these five preview levels, in this order; 175 matches the
        // ceiling seen in the other tests.
        Assert.Equal(new[] { 30, 69, 89, 109, 175 }, preview.Select(p => p.PreviewLevel));
        // Every preview level is expected to activate all ten slots and keep the ATB rate ratio at
        // or above 1.0.
        Assert.All(preview, p => Assert.True(p.AtbRateRatio >= 1.0 && p.ActiveSlotCount == 10));
        Assert.True(preview[4].Slots[0].MaxHp > preview[0].Slots[0].MaxHp);
    }

    [Fact]
    public void Archetype_curve_clamps_falls_back_and_takes_loaded_definitions()
    {
        // Captures the default blood_boss result before anything is loaded, so it can be compared
        // after the temporary definitions are removed.
        var boss = DuguArchetypeStatCurve.Evaluate("blood_boss", 69);
        // An unknown archetype id evaluates exactly like high_phys.
        Assert.Equal(DuguArchetypeStatCurve.Evaluate("high_phys", 69), DuguArchetypeStatCurve.Evaluate("no_such", 69));
        // The id is trimmed and matched without regard to case, and a level of 999 clamps down to
        // 175.
        Assert.Equal(175, DuguArchetypeStatCurve.Evaluate(" BLOOD_BOSS ", 999).Level);
        // A null id and a negative level are both accepted; the level clamps up to 1.
        Assert.Equal(1, DuguArchetypeStatCurve.Evaluate((string?)null, -5).Level);
        Assert.Equal(5, DuguArchetypeStatCurve.SamplePreviewLevels("aoe_mage").Count);

        // A fresh GUID in the name keeps concurrent runs from sharing the temp file.
        var file = Path.Combine(Path.GetTempPath(), $"B-dugu-{Guid.NewGuid():N}.json");
        // The single definition sets hp_mult to 1.0, which the assertions below expect to drop
        // blood_boss HP below its default.
        File.WriteAllText(file, """{"archetypes":[{"archetype_id":"blood_boss","display_name":"平血","dugu_base_kind":"物法","hp_mult":1.0}]}""");
        try
        {
            // Loading the file makes its one archetype the active definition set.
            Assert.Single(DuguArchetypeStatCurve.LoadSeedDefinitions(file));
            Assert.True(DuguArchetypeStatCurve.Evaluate("blood_boss", 69).MaxHp < boss.MaxHp);
        }
        finally
        {
            File.Delete(file);
            // Loading again from the now-deleted path is expected to bring back the default
            // definitions, as the assertion after the finally block checks. Without this call,
            // later tests in the collection would see the weaker boss.
            DuguArchetypeStatCurve.LoadSeedDefinitions(file);
        }
        Assert.Equal(boss, DuguArchetypeStatCurve.Evaluate("blood_boss", 69));
        // The parameterless load returns the default definitions. Evaluating the blood_boss
        // definition object directly is expected to match evaluating it by id.
        Assert.Equal(boss, DuguArchetypeStatCurve.Evaluate(DuguArchetypeStatCurve.LoadSeedDefinitions().Single(d => d.ArchetypeId == "blood_boss"), 69));
    }

    [Fact]
    public void Mizong_floors_and_the_monthly_clear_bitmap()
    {
        // Bit 14 set marks floor 15 as cleared this month, so first clear is no longer offered;
        // floor 15 is also expected to be an elite boss floor with its own encounter and AI
        // profile.
        var f15 = GuixuAndDestinyAffixEvaluator.ResolveMizongFloor(15, currentMonthClearedBitmap: 1u << 14);
        Assert.Equal((true, "enc_mizong_floor_elite_15", "focus_low_hp", false), (f15.IsEliteBossFloor, f15.EncounterId, f15.AiProfileId, f15.IsFirstClearAvailable));
        // A floor above the range is expected to clamp to 30.
        Assert.Equal(30, GuixuAndDestinyAffixEvaluator.ResolveMizongFloor(99).Floor);

        // Marking floor 3 on an empty bitmap makes it read back as cleared. Marking floor 31 is
        // expected to leave the bitmap unchanged.
        uint bitmap = GuixuAndDestinyAffixEvaluator.MarkFloorCleared(0, 3);
        Assert.True(GuixuAndDestinyAffixEvaluator.IsFloorFirstCleared(bitmap, 3));
        Assert.Equal(bitmap, GuixuAndDestinyAffixEvaluator.MarkFloorCleared(bitmap, 31));
        // While the current time is still inside the stored month key, the bitmap and key are
        // kept. On the first day of the following month, the bitmap is expected to reset to 0, the
        // key to advance, and the reset flag to be true.
        Assert.Equal((bitmap, "2026-05", false), GuixuAndDestinyAffixEvaluator.EvaluateMonthlyBitmapReset(bitmap, "2026-05", new DateTime(2026, 5, 31)));
        Assert.Equal((0u, "2026-06", true), GuixuAndDestinyAffixEvaluator.EvaluateMonthlyBitmapReset(bitmap, "2026-05", new DateTime(2026, 6, 1)));
    }

    [Fact]
    public void Symbiosis_revives_a_lone_fallen_twin_and_ends_on_a_double_kill()
    {
        var a = new SymbiosisTwinUnitState { SlotIndex = 1, MaxHp = 1000, CurrentHp = 1000 };
        var b = new SymbiosisTwinUnitState { SlotIndex = 2, MaxHp = 1000, CurrentHp = 500 };
        // Damage of 5000 against 1000 HP kills twin A and records round 3 as its kill round.
        GuixuAndDestinyAffixEvaluator.ApplyDamageToSymbiosisUnit(a, 5000, 3);
        Assert.Equal(3, a.KilledAtRound);
        var revive = GuixuAndDestinyAffixEvaluator.EvaluateSymbiosisRoundEnd(a, b, 3);
        // With only A fallen at round end, A is expected to come back at 500 HP and B to rise from
        // 500 to 700.
        Assert.Equal((true, (int?)1, 500, 700), (revive.DidTriggerRevive, revive.RevivedSlotIndex, revive.UnitAHpAfter, revive.UnitBHpAfter));

        a.CurrentHp = 0; b.CurrentHp = 0;
        // When both twins are at 0 HP at round end, the result is a permanent defeat rather than a
        // revive.
        Assert.True(GuixuAndDestinyAffixEvaluator.EvaluateSymbiosisRoundEnd(a, b, 4).IsPermanentlyDefeated);
    }

    [Fact]
    public void Guixu_mirror_adaptation_and_destiny_opening_buff()
    {
        // The test relies on seed 19 always selecting this mirror and affix pair.
        var (mirror, affix) = GuixuAndDestinyAffixEvaluator.SelectGuixuMirrorAndAffix(19);
        Assert.Equal(("guixu_boss_chechi", "guixu_adapt"), (mirror.ArchetypeId, affix));
        // An unknown forced archetype still yields a mirror, expected at index 1. A forced affix
        // is trimmed before use.
        Assert.Equal(1, GuixuAndDestinyAffixEvaluator.SelectGuixuMirrorAndAffix(0, forceArchetype: "unknown", forceAffix: " frenzy ").descriptor.MirrorIndex);
        Assert.Equal("frenzy", GuixuAndDestinyAffixEvaluator.SelectGuixuMirrorAndAffix(0, forceAffix: " frenzy ").resolvedAffixId);

        // Under PhysicalImmune a physical hit deals 0 and the returned snapshot keeps the same
        // state, while a magic hit of 900 passes through in full.
        var (damage, snap) = GuixuAndDestinyAffixEvaluator.ResolveAdaptiveHitDamage(1, GuixuAdaptationState.PhysicalImmune, AffixDamageCategory.Physical, 900);
        Assert.Equal(0, damage);
        Assert.Equal(GuixuAdaptationState.PhysicalImmune, snap.State);
        Assert.Equal(900, GuixuAndDestinyAffixEvaluator.ResolveAdaptiveHitDamage(1, GuixuAdaptationState.PhysicalImmune, AffixDamageCategory.Magic, 900).damage);

        // Seed 7 is expected to draw the deer-spirit buff, with an 18% magic bonus and no physical
        // bonus.
        var buff = GuixuAndDestinyAffixEvaluator.DrawDestinyOpeningBuff(7);
        Assert.Equal(("destiny_deer_spirit", 0.18, 0.0), (buff.AffixId, buff.MagDamageBonusPct, buff.PhysDamageBonusPct));
        // A forced buff id is matched without regard to case.
        Assert.Equal(60, GuixuAndDestinyAffixEvaluator.DrawDestinyOpeningBuff(0, "DESTINY_IMMORTAL_WIND").SpeedBonusFlat);
        // An unknown forced id is expected to give the same buff as the plain seed-7 draw.
        Assert.Equal(buff, GuixuAndDestinyAffixEvaluator.DrawDestinyOpeningBuff(7, "no_such_buff"));
    }
}
