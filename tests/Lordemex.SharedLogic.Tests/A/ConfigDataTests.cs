/*
 * Checks the config registries and loaders against the repository's shipped data files and against
 * bad temporary files. This covers ATB runway values and clamping, per-model attack timing, offset
 * and shake, sound-hash fallbacks, day-night modifiers, pet and inner-pill tables, and skill
 * catalog lookups. Day-night state is overridden per test and reset in finally.
 */
using Lordemex.SharedLogic.BattleProcess.Config;
using Lordemex.SharedLogic.BattleProcess.Data;
using Lordemex.SharedLogic.BattleProcess.Entities;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;
using Xunit;

namespace Lordemex.SharedLogic.Tests.A;

public class ConfigDataTests
{
    [Fact]
    public void Atb_config_from_shipped_file_gives_anchor_and_rate()
    {
        // Without a comment the loaded config could be the built-in defaults, so checking for one
        // proves the file was read.
        var cfg = BattleAtbConfigLoader.Get();
        Assert.NotNull(cfg.Comment); // read from the shipped file, not the built-in defaults
        Assert.Equal((30d, 140d), (cfg.BaseFloor, cfg.CurveSpan));
        // A value of 10 gives anchor 80; at that anchor speed 80 maps to rate 100, while anchor 0
        // leaves the rate equal to the speed.
        var anchor = BattleAtbConfigLoader.ComputeSpeedAnchor(10);
        Assert.Equal(80d, anchor);
        Assert.Equal(100d, BattleAtbConfigLoader.ComputeEffectiveRate(80, anchor), 6);
        Assert.Equal(80d, BattleAtbConfigLoader.ComputeEffectiveRate(80, 0));

        var dir = Repo.TempDir();
        File.WriteAllText(Path.Combine(dir, "big.json"), "{\"base_floor\": 900, \"curve_span\": -5}");
        File.WriteAllText(Path.Combine(dir, "bad.json"), "{ not json");
        // Out-of-range values are clamped: a floor of 900 becomes 500 and a span of -5 becomes 0.
        var clamped = BattleAtbConfigLoader.Load(Path.Combine(dir, "big.json"));
        Assert.Equal((500d, 0d), (clamped.BaseFloor, clamped.CurveSpan));
        // An unparsable file falls back to the defaults of 30 and 140 rather than throwing.
        var fallback = BattleAtbConfigLoader.Load(Path.Combine(dir, "bad.json"));
        Assert.Equal((30d, 140d), (fallback.BaseFloor, fallback.CurveSpan));
    }

    [Fact]
    public void Unit_config_gives_attack_timing_offset_and_shake_per_model()
    {
        // Expected seconds are written as frame products over 60, as in the registry's per-model
        // data.
        Assert.Equal(9 * 1.5 / 60, BattleUnitConfigServerRegistry.ResolveAttackFrameSeconds("剑侠客-巨剑"), 6);
        // "大剑" is an alias of "巨剑" (weapon_alias.json).
        Assert.Equal(9 * 1.5 / 60, BattleUnitConfigServerRegistry.ResolveAttackFrameSeconds("剑侠客-大剑"), 6);
        Assert.Equal(4 * 1.25 / 60, BattleUnitConfigServerRegistry.ResolveAttackFrameSeconds("大海龟"), 6);
        // An empty model key is expected to get the smallest fallback timing.
        Assert.Equal(2 * 1.25 / 60, BattleUnitConfigServerRegistry.ResolveAttackFrameSeconds(""), 6);

        Assert.Equal((70f, 35f), BattleUnitConfigServerRegistry.ResolveAttackOffset("剑侠客-大剑"));
        Assert.Equal((40f, 20f), BattleUnitConfigServerRegistry.ResolveAttackOffset("大海龟"));
        // An unknown model gets the default offset of (50, 25).
        Assert.Equal((50f, 25f), BattleUnitConfigServerRegistry.ResolveAttackOffset("无此模型"));

        Assert.True(BattleUnitConfigServerRegistry.ResolveShake("剑侠客"));
        // A weapon sub-class of 12 turns off shake for a model that otherwise shakes.
        Assert.False(BattleUnitConfigServerRegistry.ResolveShake("剑侠客", weaponSubClass: 12));
        Assert.False(BattleUnitConfigServerRegistry.ResolveShake(""));
    }

    [Fact]
    public void Sound_registry_resolves_hashes_with_key_fallbacks()
    {
        Assert.Equal(1001u, BattleSoundServerRegistry.ResolveActionSoundHash("大海龟", "攻击"));
        Assert.Equal(2101u, BattleSoundServerRegistry.ResolveActionSoundHash("剑侠客-剑", "攻击"));
        Assert.Equal(2002u, BattleSoundServerRegistry.ResolveActionSoundHash("剑侠客-刀", "施法"));
        // An unknown action or an empty model gives hash 0.
        Assert.Equal(0u, BattleSoundServerRegistry.ResolveActionSoundHash("大海龟", "资源"));
        Assert.Equal(0u, BattleSoundServerRegistry.ResolveActionSoundHash("", "攻击"));
        Assert.Equal(305419896u, BattleSoundServerRegistry.GetFlyAwayHash());
        Assert.Equal(2596069104u, BattleSoundServerRegistry.GetProtectHash());
    }

    [Fact]
    public void Day_night_modifier_takes_exemption_then_sect_then_default()
    {
        var cfg = DayNightConfigLoader.Load(Path.Combine(Repo.Root, "server/data/json/global/day_night_modifier.json"));
        DayNightConfigLoader.SetForTest(cfg);
        try
        {
            var night = new BattleRoom { IsNight = true };
            var ghost = new BattleCharacter { Sect = "鬼使" };
            // At night a 鬼使-sect character gets -0.3; learning 魉附 exempts it, and daytime or a
            // null unit give 0.
            Assert.Equal(-0.3, DayNightConfigLoader.Resolve(ghost, night));
            ghost.AddSkill("魉附", 1, "师门");
            Assert.Equal(0, DayNightConfigLoader.Resolve(ghost, night));
            Assert.Equal(0, DayNightConfigLoader.Resolve(new BattleCharacter { Sect = "鬼使" }, new BattleRoom()));
            Assert.Equal(0, DayNightConfigLoader.Resolve(null!, night));

            Assert.True(DayNightConfigLoader.ComputeIsNight(0, cfg.ShichenRange));
            // Time 0 is night, and 3×480×1000 ms is expected to be day.
            Assert.False(DayNightConfigLoader.ComputeIsNight(3 * 480 * 1000L, cfg.ShichenRange));
            // A zero shichen length gives index 0 instead of a division by zero.
            Assert.Equal(0, DayNightConfigLoader.ComputeShichenIdx(5_000_000, new ShichenRangeConfig { ShichenSeconds = 0 }));
        }
        finally { DayNightConfigLoader.ResetForTest(); }
    }

    [Fact]
    public void Pet_and_inner_pill_tables_load_and_reject_a_mismatched_key()
    {
        var turtle = PetJsonLoader.Get("大海龟");
        Assert.Equal(("反震", false), (turtle.Skills![0].Skill, turtle.Skills[0].MustHave));
        Assert.Equal(("防御", true), (turtle.Skills[1].Skill, turtle.Skills[1].MustHave));
        Assert.Equal(new[] { "大海龟" }, PetJsonLoader.GetAllQianjie().Select(p => p.Model));

        Assert.Equal("速度 + 等级*2", InnerPillJsonLoader.Get("迅敏").Formula);
        Assert.Equal(2, InnerPillJsonLoader.GetByCategory("高级").Count());

        var dir = Repo.TempDir();
        var bad = Path.Combine(dir, "inner_pills.json");
        // The entry key 迅敏 does not match its 名称 狂怒, so loading throws; a missing pet file throws
        // too.
        File.WriteAllText(bad, "{\"迅敏\": {\"名称\": \"狂怒\", \"类别\": \"高级\"}}");
        Assert.Throws<InvalidOperationException>(() => InnerPillJsonLoader.LoadAll(bad, forceReload: true));
        Assert.Throws<InvalidOperationException>(() => PetJsonLoader.LoadAll(Path.Combine(dir, "none.json"), forceReload: true));
    }

    [Fact]
    public void Skill_catalog_gives_ids_text_and_meta_and_units_own_those_ids()
    {
        Assert.True(SkillCatalogTextRegistry.TryGetId("反击", out var id));
        Assert.Equal(11035, id);
        Assert.True(SkillCatalogTextRegistry.TryGet(id, out var text));
        Assert.Equal("受到物理攻击时有几率反击。", text.Desc);
        Assert.True(SkillCatalogTextRegistry.TryGetCatalogMeta("偷袭", out var src, out var cast));
        Assert.Equal(("召唤兽技能", "被动"), (src, cast));
        Assert.False(SkillCatalogTextRegistry.TryGetId("无此技能", out _));

        var pet = new BattlePet();
        pet.AddSkill("反击", 1, "天生");
        pet.AddSkill("无此技能", 1, "天生");
        pet.AddSkill("偷袭", 1, "装备");
        // Of the three skills added, only 反击 is expected to produce an owned id.
        Assert.Equal(new[] { 11035 }, pet.OwnedSkillIds());
    }
}
