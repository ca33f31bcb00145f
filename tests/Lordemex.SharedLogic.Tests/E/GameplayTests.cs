/*
 * Tests gameplay blueprints through their JSON form, the knob descriptors built from them, the run
 * blackboard, stage-card compilation of the shipped blueprint, and the health checker. The
 * blueprints are deserialized straight from inline JSON or loaded from shipped config, and each
 * result is checked against exact expected values.
 */
using System.Text.Json;
using Lordemex.SharedLogic.GameplayProcess;
using Lordemex.SharedLogic.Interoperability;
using Xunit;

namespace Lordemex.SharedLogic.Tests.E;

public class GameplayTests
{
    [Fact]
    public void Blueprint_knobs_become_panel_descriptors()
    {
        // The three knobs use different JSON spellings on purpose: the first uses
        // value_type/default_value, the second uses type/default, and the third has an unknown
        // type name and a fractional default.
        var bp = JsonSerializer.Deserialize<GameplayBlueprint>("""
            {"gameplay_id":"gp.t","knobs":[
              {"key":"cap","label_zh":"上限","value_type":"int","default_value":"30","min":10,"max":200},
              {"key":"iso","type":"bool","default":true,"iron_law_locked":true},
              {"key":"odd","type":"intt","default":2.5}]}
            """)!;
        // The default arrives as the string "30" but must come back as the boxed int 30, so the
        // descriptor parses it to match its Int value type.
        var cap = bp.Knobs[0].ToKnobDescriptor();
        Assert.Equal(("上限", KnobValueType.Int, (object)30, 10.0, 200.0, false), (cap.LabelZh, cap.ValueType, cap.DefaultValue, cap.Min!.Value, cap.Max!.Value, cap.IronLawLocked));
        // An explicit argument replaces the blueprint default in the descriptor.
        Assert.Equal(99, bp.Knobs[0].ToKnobDescriptor(99).DefaultValue);
        var iso = bp.Knobs[1].ToKnobDescriptor();
        // With no label the key itself is used, and an iron-law lock always carries the fixed
        // Chinese reason text.
        Assert.Equal(("iso", true, "经济/安全铁律锁死项，禁止关闭或篡改"), (iso.LabelZh, iso.IronLawLocked, iso.LockedReasonZh));
        // The unrecognised type name "intt" does not fail; with a default of 2.5 the knob comes
        // back as Float.
        Assert.Equal((KnobValueType.Float, (object)2.5), (bp.Knobs[2].ToKnobDescriptor().ValueType, bp.Knobs[2].ToKnobDescriptor().DefaultValue));
    }

    [Fact]
    public void Run_blackboard_round_trips_and_reads_overrides_case_insensitively()
    {
        // The overrides dictionary is filled after construction, so the JSON round trip must carry
        // it as well as the typed fields.
        var board = new RunBlackboard { GameplayId = "gp.t", RingIndex = 3, FixedSeed = 7, PartySnapshot = PartySnapshot.CreateSingleOrParty(1, 500, new long[] { 1, 2 }, 1) };
        board.F2DebugOverrides["Force_Ghost_King"] = "TRUE";
        var back = RunBlackboard.FromJson(board.ToJson());
        // The override key was stored with capitals and the value as "TRUE", yet both the lookup
        // and the boolean read ignore case.
        Assert.True(back.HasF2BoolOverride("force_ghost_king"));
        Assert.Equal((175, 2, 3), (back.PartySnapshot.AvgLv, back.PartySnapshot.ActivePartyCount, back.RingIndex));
        // The sub-seed depends only on the serialized board and the salt, so it must survive the
        // round trip and differ between salts.
        Assert.Equal(board.ComputeDeterministicSubSeed("wheel"), back.ComputeDeterministicSubSeed("wheel"));
        Assert.NotEqual(board.ComputeDeterministicSubSeed("wheel"), board.ComputeDeterministicSubSeed("ambush"));
        // Whitespace-only JSON yields an empty board rather than an exception.
        Assert.Equal("", RunBlackboard.FromJson(" ").GameplayId);
    }

    [Fact]
    public void Shipped_blueprint_loads_and_compiles_into_stage_cards()
    {
        // The padded id still resolves, so lookup trims the key.
        Assert.True(new GameplaysConfigDomain().TryGetBlueprint(" gp.daily.zhuagui ", out var bp));
        Assert.False(new GameplaysConfigDomain().TryGetBlueprint("gp.none", out _));
        // The override dictionary is keyed by knob name and supplies values in place of the
        // blueprint defaults.
        var cards = StageCardCompiler.CompileCards(bp, new Dictionary<string, object> { ["daily_full_reward_cap"] = 50 });
        Assert.Equal(new[] { "s1_accept", "s2_hunt", "s3_settle" }, cards.Select(c => c.StageId));
        Assert.Equal(("阶段 1 · 地府森罗殿领命", "s2_hunt"), (cards[0].TitleZh, cards[0].NextStageId));
        Assert.Equal(10, cards[2].LoopUntilRing);
        Assert.Contains("捉鬼.五鬼标准", cards[1].EncounterRefs);
        Assert.Empty(new GameplayHealthChecker().CheckBlueprint(bp).Issues);
        Assert.Contains("rt_zhuagui_ring_base", cards[2].RewardTableRefs);
        Assert.False(string.IsNullOrWhiteSpace(cards[2].HumanSummaryZh));
    }

    /// <summary>
    /// An empty blueprint and a hand-built one each trip specific issue codes; the second carries
    /// two separate faults.
    /// </summary>
    [Fact]
    public void Health_check_flags_empty_stages_and_unbounded_reward_mint()
    {
        var checker = new GameplayHealthChecker();
        var empty = checker.CheckBlueprint(new GameplayBlueprint { GameplayId = "gp.t" });
        Assert.Contains(empty.Issues, i => i.Code == "GP_STAGES_EMPTY");

        // The B10 block names a reward table but gives no cap, and "next" points at a stage that
        // does not exist.
        var mint = JsonSerializer.Deserialize<GameplayBlueprint>("""
            {"gameplay_id":"gp.t","stages":[{"stage_id":"s1","next":"s9","blocks":[{"type":"B10","params":{"reward_table_id":"rt_x"}}]}]}
            """)!;
        var codes = checker.CheckBlueprint(mint).Issues.Select(i => i.Code).ToList();
        Assert.Contains("GP_UNBOUNDED_REWARD_MINT", codes);
        Assert.Contains("GP_STAGE_NEXT_NOT_FOUND", codes);
    }
}
