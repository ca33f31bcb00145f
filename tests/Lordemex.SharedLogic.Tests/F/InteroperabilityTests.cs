/*
 * Tests the in-memory interoperability services. These are the domain event bus, the substitute
 * dispatch provider with its crush badges, the rescue contract provider with its wipe penalty, and
 * the mask that decides where double points may apply. Each test builds a fresh provider, so the
 * only shared state is inside one test.
 */
using Lordemex.SharedLogic.Interoperability;
using Xunit;

namespace Lordemex.SharedLogic.Tests.F;

public class InteroperabilityTests
{
    [Fact]
    public async Task Event_bus_runs_handlers_in_order_until_unsubscribed()
    {
        var bus = new InMemoryDomainEventBus();
        var seen = new List<string>();
        // The first subscription is disposed by the using at the end of the test; the second is
        // disposed at 164 while publishing continues.
        using var first = bus.Subscribe<NpcTalkedEvent>((e, _) => { seen.Add("1:" + e.NpcKey); return ValueTask.CompletedTask; });
        var second = bus.Subscribe<NpcTalkedEvent>((e, _) => { seen.Add("2:" + e.NpcKey); return ValueTask.CompletedTask; });

        await bus.PublishAsync(new NpcTalkedEvent(7, "npc.a"));
        second.Dispose();
        await bus.PublishAsync(new NpcTalkedEvent(7, "npc.b"));
        // No handler is subscribed for the probe type, so this publish must not reach the
        // NpcTalkedEvent handlers.
        await bus.PublishAsync(new WorldChestOpenedEventProbe());

        Assert.Equal(new[] { "1:npc.a", "2:npc.a", "1:npc.b" }, seen);
        await Assert.ThrowsAsync<ArgumentNullException>(async () => await bus.PublishAsync<NpcTalkedEvent>(null!));
        // From 5, 0, 7, 5 with 9 as the last argument, the zero and the repeated 5 are dropped and
        // 9 is not added, leaving 5 and 7.
        Assert.Equal(new long[] { 5, 7 }, DomainEventParticipantHelper.ResolveEffectiveAccounts(new long[] { 5, 0, 7, 5 }, 9));
    }

    /// <summary>
    /// An event type with no subscribers, used to check that publishing it reaches no
    /// NpcTalkedEvent handler.
    /// </summary>
    private sealed record WorldChestOpenedEventProbe : IDomainEvent
    {
        public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
    }

    [Fact]
    public void Substitute_dispatch_needs_badge_bench_role_and_token_and_refuses_raids()
    {
        var provider = new InMemorySubstituteDispatchProvider();
        // Dispatch fails before any badge exists for the gameplay.
        Assert.False(provider.ValidateAndPrepareDispatch(1, "gp.daily", "daily", "42", new long[] { 10 }, 3).Success);

        provider.UnlockOrUpdateCrushBadge(1, "gp.daily", 10);
        // A 10-turn result does not unlock the badge, while 3 turns at 186 does.
        Assert.False(provider.HasCrushBadge(1, "gp.daily"));
        provider.UnlockOrUpdateCrushBadge(1, "gp.daily", 3);
        // The key is matched without regard to case; 2 turns improves the best, and the 5 at 188
        // leaves it at 2.
        Assert.Equal(2, provider.UnlockOrUpdateCrushBadge(1, "GP.DAILY", 2).BestTurnCount);
        Assert.Equal(2, provider.UnlockOrUpdateCrushBadge(1, "gp.daily", 5).BestTurnCount);

        var ok = provider.ValidateAndPrepareDispatch(1, "gp.daily", "daily", "42", new long[] { 10 }, 3, dispatchRewardRatio: 0.5);
        Assert.True(ok.Success);
        // The expected tuple has a ratio of 0.85 even though 0.5 was passed as
        // dispatchRewardRatio.
        Assert.Equal((1, 0.85, 1, 39016), (ok.PatrolTokensConsumed, ok.RewardRatio, ok.DispatchNotesGranted, ok.DispatchNoteItemTemplateId));

        // Each of the next three calls changes one input from the passing call (the fourth
        // argument "10", a blank fourth argument, or 0 as the last argument), and each must fail.
        Assert.False(provider.ValidateAndPrepareDispatch(1, "gp.daily", "daily", "10", new long[] { 10 }, 3).Success);
        Assert.False(provider.ValidateAndPrepareDispatch(1, "gp.daily", "daily", " ", new long[] { 10 }, 3).Success);
        Assert.False(provider.ValidateAndPrepareDispatch(1, "gp.daily", "daily", "42", new long[] { 10 }, 0).Success);
        provider.UnlockOrUpdateCrushBadge(1, "gp.raid", 1);
        // A raid gameplay is refused even with an unlocked badge, and the message names the iron
        // law.
        Assert.Contains("铁律", provider.ValidateAndPrepareDispatch(1, "gp.raid", "Raid", "42", new long[] { 10 }, 3).MessageZh);
    }

    [Fact]
    public void Rescue_contract_is_consumed_once_and_wipe_penalty_spares_beginners()
    {
        var provider = new InMemorySixthManRescueContractProvider();
        var contract = provider.EquipTestContract(5, statScalingRatio: 2.0);
        // The requested ratio of 2.0 is expected to be limited to 0.95.
        Assert.Equal(0.95, contract.StatScalingRatio);
        Assert.NotNull(contract.ActivatedAtUtc);

        // A wrong contract instance id does not consume the active contract.
        Assert.False(provider.TryConsumeRescueContractOnWipe(5, "rc_other", "gp", 1, out _));
        Assert.True(provider.TryConsumeRescueContractOnWipe(5, contract.ContractInstanceId, "gp", 1, out var used));
        Assert.Equal(contract.ContractInstanceId, used!.ContractInstanceId);
        // After one successful consume the unit has no active contract, so a contract works only
        // once.
        Assert.Null(provider.TryGetActiveContract(5));

        // At level 29 the unit is exempt as a beginner.
        Assert.True(provider.CalculateWipePenalty(5, 29, 1000, 1000).IsBeginnerExempt);
        var penalty = provider.CalculateWipePenalty(5, 60, 1000, 1000);
        Assert.False(penalty.IsBeginnerExempt);
        // With 1000 of each, 100 silver and 50 exp are expected, a tenth and a twentieth.
        Assert.Equal(100, penalty.SilverDeducted);
        Assert.Equal(50, penalty.ExpDeducted);
    }

    [Fact]
    public void Double_points_never_reach_merit_unknown_keys_or_an_isolated_pool2()
    {
        var mask = DoublePointIsolationMask.Default;
        Assert.True(mask.IsCompliantWithIronLaw);
        // "EXP" in capitals passes, so currency keys are matched without regard to case.
        Assert.True(mask.CanApplyDoubleToCurrency("EXP"));
        Assert.False(mask.CanApplyDoubleToCurrency("silver"));
        // Even with IsolateMerit turned off, merit still refuses double points.
        Assert.False(new DoublePointIsolationMask(IsolateMerit: false).CanApplyDoubleToCurrency("merit"));
        Assert.False(mask.CanApplyDoubleToCurrency("gold"));
        Assert.False(mask.CanApplyDoubleToCurrency(" "));
        Assert.False(mask.CanApplyDoubleToPool(EconomyPoolTier.Pool2_EndgameBreakthroughBound));
        // Pool2 opens only once high-difficulty rare-drop isolation is turned off through a with
        // copy.
        Assert.True((mask with { IsolateHighDiffRareDrop = false }).CanApplyDoubleToPool(EconomyPoolTier.Pool2_EndgameBreakthroughBound));
    }
}
