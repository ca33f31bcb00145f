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
        var bp = JsonSerializer.Deserialize<GameplayBlueprint>("""
            {"gameplay_id":"gp.t","knobs":[
              {"key":"cap","label_zh":"上限","value_type":"int","default_value":"30","min":10,"max":200},
              {"key":"iso","type":"bool","default":true,"iron_law_locked":true},
              {"key":"odd","type":"intt","default":2.5}]}
            """)!;
        var cap = bp.Knobs[0].ToKnobDescriptor();
        Assert.Equal(("上限", KnobValueType.Int, (object)30, 10.0, 200.0, false), (cap.LabelZh, cap.ValueType, cap.DefaultValue, cap.Min!.Value, cap.Max!.Value, cap.IronLawLocked));
        Assert.Equal(99, bp.Knobs[0].ToKnobDescriptor(99).DefaultValue);
        var iso = bp.Knobs[1].ToKnobDescriptor();
        Assert.Equal(("iso", true, "经济/安全铁律锁死项，禁止关闭或篡改"), (iso.LabelZh, iso.IronLawLocked, iso.LockedReasonZh));
        Assert.Equal((KnobValueType.Float, (object)2.5), (bp.Knobs[2].ToKnobDescriptor().ValueType, bp.Knobs[2].ToKnobDescriptor().DefaultValue));
    }

    [Fact]
    public void Run_blackboard_round_trips_and_reads_overrides_case_insensitively()
    {
        var board = new RunBlackboard { GameplayId = "gp.t", RingIndex = 3, FixedSeed = 7, PartySnapshot = PartySnapshot.CreateSingleOrParty(1, 500, new long[] { 1, 2 }, 1) };
        board.F2DebugOverrides["Force_Ghost_King"] = "TRUE";
        var back = RunBlackboard.FromJson(board.ToJson());
        Assert.True(back.HasF2BoolOverride("force_ghost_king"));
        Assert.Equal((175, 2, 3), (back.PartySnapshot.AvgLv, back.PartySnapshot.ActivePartyCount, back.RingIndex));
        Assert.Equal(board.ComputeDeterministicSubSeed("wheel"), back.ComputeDeterministicSubSeed("wheel"));
        Assert.NotEqual(board.ComputeDeterministicSubSeed("wheel"), board.ComputeDeterministicSubSeed("ambush"));
        Assert.Equal("", RunBlackboard.FromJson(" ").GameplayId);
    }
}
