/*
 * xUnit tests for co-op raid logic: world-boss HP deduction and the contribution leaderboard, then
 * a raid room built from a small stage template. The room test drives one RaidMechanismBus through
 * its lanes in order, with an in-memory event bus collecting each published clear. The last test
 * covers static lobby checks, turn resolution and clear rating.
 */
using Lordemex.SharedLogic.CoopRaidProcess;
using Lordemex.SharedLogic.Interoperability;
using Xunit;

namespace Lordemex.SharedLogic.Tests.E;

public class CoopRaidTests
{
    [Fact]
    public void Cas_deduction_clamps_to_the_remaining_hp_and_marks_the_final_blow()
    {
        long hp = 100;
        // The hp variable is passed by ref, so the clamped deduction leaves it at 0 and the next
        // call sees a dead boss.
        var hit = WorldBossContributionCalculator.TryAtomicCasDeduct(ref hp, 150);
        Assert.Equal((100L, 150L, 100L, 0L, true, false), (hit.PreviousRemainingHp, hit.RawReportedDamage, hit.ActualDeductedDamage, hit.NewRemainingHp, hit.IsFinalBlow, hit.WasAlreadyDead));
        Assert.True(WorldBossContributionCalculator.TryAtomicCasDeduct(ref hp, 5).WasAlreadyDead);
    }

    [Fact]
    public void Leaderboard_ranks_counted_runs_and_keeps_turns_and_fairness_apart()
    {
        // Runs are capped at 12 turns, and only one run per account counts.
        var cfg = new WorldBossConfigSection { MaxTurnsPerRun = 12, CountedRunsPerAccount = 1 };
        cfg.ContributionTiers.Add(new WorldBossContributionTierConfig { TierId = "Apex", MinEffectiveDamage = 1000, MaxRankInclusive = 1 });
        var t0 = DateTimeOffset.UnixEpoch;
        // r4 has a blank account id and does not appear on the board.
        var runs = new[]
        {
            new WorldBossDamageRunInput("r1", "acc1", "t", 1, 150, 1000, 24, new[] { 1 }, t0),
            new WorldBossDamageRunInput("r2", "acc1", "t", 2, 150, 900, 5, new[] { 2 }, t0.AddSeconds(1)),
            new WorldBossDamageRunInput("r3", "acc2", "t", 1, 150, 800, 5, new[] { 3 }, t0),
            new WorldBossDamageRunInput("r4", " ", "t", 1, 150, 99999, 5, new[] { 4 }, t0),
        };
        // The last argument marks the account credited with the final blow; acc2 shows
        // HasFinalBlow.
        var board = WorldBossContributionCalculator.AggregateMultiEchelonLeaderboard(runs, cfg, "acc2");
        Assert.Equal(new[] { "acc1", "acc2" }, board.Select(b => b.AccountId));
        var top = board[0];
        // r1 ran 24 turns of 12: damage halved to 500, so r2 (900) is the counted run.
        Assert.Equal((1, 900L, 1900L, 2, 1, WorldBossRewardTier.Guaranteed, false), (top.Rank, top.TotalEffectiveDamage, top.TotalRawDamage, top.TotalRuns, top.CountedRuns, top.Tier, top.HasFinalBlow));
        var r1 = top.Runs.Single(r => r.RunId == "r1");
        Assert.Equal((500L, 1.0, 12, false), (r1.EffectiveDamage, r1.FairnessMultiplier, r1.ClampedTurns, r1.CountedInTopN));
        Assert.True(board[1].HasFinalBlow);
        // Zero damage resolves to no tier, and exactly 1,000 at rank 1 resolves to Apex.
        Assert.Equal(WorldBossRewardTier.None, WorldBossContributionCalculator.ResolveContributionTier(0, 1, cfg.ContributionTiers).Tier);
        Assert.Equal(WorldBossRewardTier.Apex, WorldBossContributionCalculator.ResolveContributionTier(1000, 1, cfg.ContributionTiers).Tier);
    }

    private static RaidTemplateConfig Template()
    {
        // The default auras are cleared so that aura_l is the only one, and the grand boss node
        // lists both lanes as prerequisites.
        var t = new RaidTemplateConfig { GrandBossTotalHp = 100000 };
        t.InitialBossAuras.Clear();
        t.InitialBossAuras["aura_l"] = true;
        t.StageGraph.Add(new RaidStageNodeConfig { NodeId = "node_left", DisplayName = "左阵眼", AuraKeyToStrip = "aura_l" });
        t.StageGraph.Add(new RaidStageNodeConfig { NodeId = "node_twin", DisplayName = "双生", NodeType = RaidStageNodeType.SimultaneousKill, EncounterId = "enc_a", DualKillToleranceSeconds = 30 });
        t.StageGraph.Add(new RaidStageNodeConfig { NodeId = "node_grand_boss", DisplayName = "总坛", NodeType = RaidStageNodeType.GrandBossSharedHp, PrerequisiteNodeIds = { "node_left", "node_twin" } });
        return t;
    }

    [Fact]
    public void Raid_room_unlocks_the_grand_boss_after_the_lanes_and_publishes_each_clear()
    {
        var bus = new InMemoryDomainEventBus();
        var seen = new List<RaidMechanismTriggeredEvent>();
        bus.Subscribe<RaidMechanismTriggeredEvent>((e, _) => { seen.Add(e); return ValueTask.CompletedTask; });
        var room = new RaidMechanismBus(Template(), "room1", eventBus: bus);
        var t0 = DateTimeOffset.UnixEpoch;

        // An unknown node fails, and the grand boss cannot take damage before its prerequisites
        // are cleared.
        Assert.False(room.AdvanceOrClearLaneNode("nope", "sq1").Success);
        Assert.False(room.DeductGrandBossSharedHp("sq1", 10).Success);
        Assert.True(room.AdvanceOrClearLaneNode("node_left", "sq1").Success);
        // Clearing the left lane strips aura_l.
        Assert.False(room.GetBossAurasSnapshot()["aura_l"]);

        // The enc_b report at 40 s falls outside the 30 s tolerance of the first kill, so the pair
        // respawns. The enc_a report 10 s later then completes both kills in the window.
        Assert.True(room.ReportSimultaneousTwinSubKill("node_twin", "enc_a", "sq1", t0).Result.FirstHalfArmed);
        Assert.True(room.ReportSimultaneousTwinSubKill("node_twin", "enc_b", "sq2", t0.AddSeconds(40)).Result.WindowExpiredAndRespawned);
        Assert.True(room.ReportSimultaneousTwinSubKill("node_twin", "enc_a", "sq1", t0.AddSeconds(50)).Result.IsBothDefeatedInWindow);

        // One stripped aura adds 10%: 100000 HP falls to 100000 × 1.1 damage.
        var hit = room.DeductGrandBossSharedHp("sq1", 100000);
        Assert.True(hit.Success);
        Assert.True(hit.Deduction.IsFinalBlow);
        Assert.True(room.IsRaidCleared);
        // One event is published for each cleared node, in clear order.
        Assert.Equal(new[] { "node_left", "node_twin", "node_grand_boss" }, seen.Select(e => e.NodeId));
    }

    [Fact]
    public void Lobby_turn_and_rating_rules()
    {
        // An empty squad list fails with this message.
        Assert.Equal((false, "参战队伍列表不能为空。"), RaidMechanismBus.ValidateSquadFormation(CoopRaidMode.ModeB_MultiSquadSplit, new List<RaidSquadMemberSlot>()));
        RaidSquadMemberSlot Slot(long id, int roles, long merit, bool ai = false) => new(id, "sq" + id, "p" + id, "Left", roles, new[] { 1 }, 90, merit, IsShadowAiSquad: ai);
        // ModeD accepts slots with 3 and 2 in the second int, while ModeB refuses slots with 5 and
        // 4.
        Assert.True(RaidMechanismBus.ValidateSquadFormation(CoopRaidMode.ModeD_ElasticHybrid, new[] { Slot(1, 3, 0), Slot(2, 2, 0) }).Success);
        Assert.False(RaidMechanismBus.ValidateSquadFormation(CoopRaidMode.ModeB_MultiSquadSplit, new[] { Slot(1, 5, 0), Slot(2, 4, 0) }).Success);

        var t = Template();
        // Account 2 (merit 10) is rejected rather than the AI squad with merit 0.
        var merit = RaidMechanismBus.ValidateEqualMeritTickets(CoopRaidMode.ModeB_MultiSquadSplit, t, new[] { Slot(1, 5, 80), Slot(2, 5, 10), Slot(3, 5, 0, ai: true) });
        Assert.Equal((false, 2L), (merit.Passed, merit.RejectedBossCarryAccountId!.Value));

        var turns = RaidMechanismBus.ResolveTurnCommandsWith25sWindow(new[]
        {
            new RaidTurnCommandInput(1, 1, "skill_x", 2, false, 1000),
            new RaidTurnCommandInput(2, 2, " ", null, false, 1000, "healer_first"),
            new RaidTurnCommandInput(3, 3, "skill_y", null, false, 26000),
        });
        // A blank skill falls back to the healer_first gambit, which resolves to 水清诀. A command at
        // 26,000 ms, past the 25 s window, also falls back.
        Assert.Equal(new[] { false, true, true }, turns.Select(r => r.UsedGambitFallback));
        Assert.Equal("水清诀", turns[1].ResolvedSkillId);

        var s = RaidMechanismBus.EvaluateClearRating(t, CoopRaidMode.ModeB_MultiSquadSplit, 500, 0, accountWeeklyClaimedXianyu: 450);
        // An S rating grants 120, but with 450 already claimed this week only 50 is paid out.
        Assert.Equal((RaidClearRating.S, 120, 50, true), (s.Rating, s.RawWeeklyXianyuGrant, s.ActualGrantedXianyuAfterPoolCap, s.CappedByWeeklyPool));
        Assert.Equal(RaidClearRating.B, RaidMechanismBus.EvaluateClearRating(t, CoopRaidMode.ModeB_MultiSquadSplit, 2000, 3).Rating);
    }
}
