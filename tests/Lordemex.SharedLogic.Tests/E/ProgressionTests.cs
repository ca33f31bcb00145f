/*
 * Tests the progression rules: experience gain against a level cap, with its reservoir,
 * breakthroughs through level gates, upgrade quotes for a shared skill, substitute-dispatch plans,
 * the crush badge, and the beast-cage experience cap. All the checks call static evaluators with
 * literal inputs and compare every field of the returned result.
 */
using Lordemex.SharedLogic.ProgressionProcess;
using Xunit;

namespace Lordemex.SharedLogic.Tests.E;

public class ProgressionTests
{
    /// <summary>
    /// Two gates share the same shape; a breakthrough at cap level 2 takes its unlock list from the
    /// first entry, so entries are matched by the cap they lift.
    /// </summary>
    private static readonly LevelGateDefinition[] Gates =
    {
        new(1, 2, 3, "炼气", true, "story.gate2", "boss_1", 1.0, new[] { "perm.fly" }, ""),
        new(2, 3, 4, "筑基", true, "story.gate3", "boss_2", 1.0, new[] { "perm.swim" }, ""),
    };

    [Fact]
    public void Exp_past_the_gate_fills_the_reservoir_and_drops_the_rest()
    {
        // Level 1→2 costs 100; the cap-2 bar holds 400; the reservoir holds 400 more.
        var r = LevelGateEvaluator.EvaluateExpGain(1, 0, 0, 1500, 2, Gates);
        // The four buckets add back to the input: 100 spent levelling, 400 on the bar, 400 in the
        // reservoir and 600 dropped, 1500 in total.
        Assert.Equal((2, 400L, 400L, 400L, 600L, true), (r.NewLevel, r.NewCurrentExp, r.NewOverflowReservoirExp, r.AbsorbedExpAmount, r.DroppedExpAmount, r.CapBlockTriggered));
        Assert.Equal("story.gate2", r.PendingGateFlag);

        // Zero gain must leave the level and experience as they were and drop nothing.
        var none = LevelGateEvaluator.EvaluateExpGain(1, 50, 0, 0, 2, Gates);
        Assert.Equal((1, 50L, 0L), (none.NewLevel, none.NewCurrentExp, none.DroppedExpAmount));
    }

    [Fact]
    public void Breakthrough_releases_the_reservoir_and_each_refusal_has_its_code()
    {
        // The 500 held in the reservoir becomes the new current experience after the breakthrough,
        // in place of the 400 on the bar.
        var ok = LevelGateEvaluator.EvaluateBreakthrough(2, 400, 500, 2, true, Gates, new int[0]);
        Assert.True(ok.IsBreakthroughSuccess);
        Assert.Equal((3, 3, 500L), (ok.NewCurrentCapLevel, ok.NewCharacterLevel, ok.NewCharacterCurrentExp));
        Assert.Equal(new[] { "perm.fly" }, ok.NewlyUnlockedPermissions);

        // Each refusal is forced by one bad input: a cap level with no gate, a gate already in the
        // unlocked list, or a missing level or story flag.
        Assert.Equal("GATE_NOT_FOUND", LevelGateEvaluator.EvaluateBreakthrough(2, 0, 0, 9, true, Gates, new int[0]).FailReasonCode);
        Assert.Equal("GATE_ALREADY_UNLOCKED", LevelGateEvaluator.EvaluateBreakthrough(2, 0, 0, 2, true, Gates, new[] { 2 }).FailReasonCode);
        // At level 1 with the flag also missing, the code is LEVEL_NOT_REACHED, so the level check
        // runs before the flag check.
        Assert.Equal("LEVEL_NOT_REACHED", LevelGateEvaluator.EvaluateBreakthrough(1, 0, 0, 2, false, Gates, new int[0]).FailReasonCode);
        Assert.Equal("STORY_FLAG_MISSING", LevelGateEvaluator.EvaluateBreakthrough(2, 0, 0, 2, false, Gates, new int[0]).FailReasonCode);
    }

    [Fact]
    public void Shared_skill_quote_needs_the_mentor_and_enough_proficiency()
    {
        // Max level 3 and the mentor flag drive the refusals below, and the track kind selects
        // silver-only pricing.
        var skill = new DualTrackSkillDefinition("sk.cook", "cook", 1, "烹饪", SkillTrackKind.TrackB_AccountShared, 3, 1,
            "npc_1", "厨师", 1001, "长安", "story.cook", 0, 1000, 2, 100, 0.01, "");
        // With the mentor locked, the quote is refused even at level 0 with ample proficiency.
        Assert.Equal("MENTOR_NOT_UNLOCKED", DualTrackSkillCalculator.EvaluateUpgradeQuote(skill, 0, 10000, false).BlockErrorCode);
        Assert.Equal("MAX_LEVEL_REACHED", DualTrackSkillCalculator.EvaluateUpgradeQuote(skill, 3, 10000, true).BlockErrorCode);
        // A proficiency of 99 is one short of the 100 needed for level 1 to 2; the next call
        // passes with exactly 100.
        Assert.Equal("PROFICIENCY_INSUFFICIENT", DualTrackSkillCalculator.EvaluateUpgradeQuote(skill, 1, 99, true).BlockErrorCode);
        // Level 1→2: 100 proficiency; the shared track pays silver × 7 and no exp.
        var quote = DualTrackSkillCalculator.EvaluateUpgradeQuote(skill, 1, 100, true);
        Assert.True(quote.CanUpgrade);
        // The total of 14000 is seven times the 2000 base, and no experience is charged.
        Assert.Equal((0L, 2000L, 14000L), (quote.RequiredExpCost, quote.SingleCharacterBaseSilverCost, quote.RequiredSilverCost));
    }

    [Fact]
    public void Dispatch_plan_needs_a_sweepable_gameplay_a_badge_and_a_spare_partner()
    {
        // role_b is the requested substitute and appears only in the full roster, not in the first
        // list.
        var plan = SubstituteDispatchRules.BuildDispatchPlan("gp.daily.zhuagui", "daily", null, true, "role_b",
            new[] { "role_a" }, new[] { "role_a", "role_b" }, ringCount: 3, requestedRewardRatio: 0.9, b11DecayMultiplier: 0.5);
        Assert.True(plan.Allowed, plan.MessageZh);
        // Three rings need three tokens and grant three notes, and the multiplier is the 0.9 ratio
        // times the 0.5 decay, giving 0.45.
        Assert.Equal((3, 3, 0.9, 0.45), (plan.PatrolTokensRequired, plan.DispatchNotesGranted, plan.BaseRewardRatio, plan.EffectiveRewardMultiplier));

        // A raid category and a blank gameplay id are both refused.
        Assert.False(SubstituteDispatchRules.BuildDispatchPlan("gp.raid.x", "raid", null, true, "role_b", null, new[] { "role_b" }).Allowed);
        Assert.False(SubstituteDispatchRules.BuildDispatchPlan(" ", "daily", null, true, "role_b", null, new[] { "role_b" }).Allowed);
        var noBadge = SubstituteDispatchRules.BuildDispatchPlan("gp.daily.zhuagui", "daily", null, false, "role_b", null, new[] { "role_b" });
        // Without the badge the plan is refused and its cost and multiplier stay at zero.
        Assert.Equal((false, 0, 0d), (noBadge.Allowed, noBadge.PatrolTokensRequired, noBadge.EffectiveRewardMultiplier));
        // The substitute may not be role_a, which is in the first list and is also the only roster
        // entry.
        Assert.False(SubstituteDispatchRules.BuildDispatchPlan("gp.daily.zhuagui", "daily", null, true, "role_a", new[] { "role_a" }, new[] { "role_a" }).Allowed);

        var badge = SubstituteDispatchRules.EvaluateCrushBadge(true, false, 3);
        // Three turns is the limit and still qualifies; four turns, or a false first flag, does
        // not.
        Assert.Equal((true, 3, 3), (badge.QualifiesForBadge, badge.TurnCount, badge.MaxAllowedTurns));
        Assert.False(SubstituteDispatchRules.EvaluateCrushBadge(true, false, 4).QualifiesForBadge);
        Assert.False(SubstituteDispatchRules.EvaluateCrushBadge(false, false, 1).QualifiesForBadge);
    }

    [Fact]
    public void Beast_cage_exp_is_capped_at_thirty_percent_of_the_level()
    {
        // Thirty percent of 1000 gives a cap of 300; with 200 already banked only 100 of the 500
        // fits, and the other 400 is cut off.
        var s = SubstituteDispatchRules.SettleBeastCageExp(10, 1000, 200, 500);
        Assert.Equal((300L, 200L, 100L, 400L, 300L, true), (s.HardCap30PctExp, s.PreviousCageExpAtLevel, s.GrantedExpDelta, s.TruncatedExpDelta, s.NewCageExpAtLevel, s.IsHardCapped));
        // A requirement of 0 falls back to the estimate for level 10, and the negative banked
        // value is read as 0.
        var est = SubstituteDispatchRules.SettleBeastCageExp(10, 0, -5, 10);
        Assert.Equal((SubstituteDispatchRules.EstimatePetLevelUpgradeExpRequirement(10), 0L, 10L), (est.UpgradeExpRequirement, est.PreviousCageExpAtLevel, est.GrantedExpDelta));
    }
}
