/*
 * Exercises the gambit rule evaluator and the mechanism affix evaluator on small battle rooms
 * built by hand. BoundRoom sets two player units against a boss and a protected child, then binds
 * encounter metadata and slot snapshots to the room. The evaluator later reads that binding to
 * find each enemy's role, profile, archetype and template. Profiles are registered into static
 * state, so the class runs in the shared non-parallel collection.
 */
using Lordemex.SharedLogic.Battle.EncounterV2;
using Lordemex.SharedLogic.BattleProcess.Entities;
using Xunit;

namespace Lordemex.SharedLogic.Tests.B;

[Collection("B encounter statics")]
public class GambitTests
{
    /// <summary>
    /// MaxHp is fixed at 100, so the hp argument reads directly as a share of max HP.
    /// </summary>
    private static BattleCharacter Unit(string id, BattleSide side, int hp, int slot = 0) =>
        new() { InstanceId = id, Side = side, Hp = hp, MaxHp = 100, SlotIndex = slot, ModelKey = "m" };

    /// <summary>Two players (p2 the weaker) against a boss and a protected child bound to the room.</summary>
    private static BattleRoom BoundRoom(string profileId)
    {
        // CurrentRound 3 is what the battle-ended event later reports as its turn count.
        var room = new BattleRoom { RoomId = "room-b", CurrentRound = 3 };
        room.Player1.Characters.AddRange(new[] { Unit("p1", BattleSide.Player1, 90), Unit("p2", BattleSide.Player1, 20) });
        room.Player2.Characters.AddRange(new[] { Unit("boss", BattleSide.Player2, 100), Unit("child", BattleSide.Player2, 100) });
        var slots = new[]
        {
            new EncounterSlotComputedSnapshot { SlotIndex = 1, Role = SlotRole.Boss, UnitTemplateId = "t_boss", ArchetypeId = "blood_boss", GambitProfileId = profileId },
            new EncounterSlotComputedSnapshot { SlotIndex = 2, Role = SlotRole.NeutralProtected, UnitTemplateId = "t_child", ArchetypeId = "fragile_bonus", GambitProfileId = profileId },
        };
        // The later expectations, where the dead boss maps to blood_boss and t_boss, show that
        // slot 1 pairs with the first Player2 character and slot 2 with the second.
        EncounterConfigDomainV2.BindMetadataToRoom(room, new EncounterDefV2 { EncounterId = "enc_b", Category = "封妖" }, slots);
        return room;
    }

    [Fact]
    public void Gambit_picks_the_rule_until_its_cast_limit_then_falls_back()
    {
        // The rule names the skill by its numeric id, so the resolved name differs from the id.
        GambitRuleEvaluator.RegisterOrUpdateProfiles(new[]
        {
            new GambitProfile
            {
                // A profile id of its own keeps this registration from altering profiles that
                // other tests rely on.
                ProfileId = "b_cast_limit",
                Rules = { new GambitRule { Priority = 1, Condition = new() { MaxCastsPerBattle = 1 }, Action = new() { SkillId = "15243", TargetPolicy = GambitTargetPolicy.LowestHp } } },
            },
        });
        var room = BoundRoom("b_cast_limit");
        var boss = room.Player2.Characters[0];

        // The first call fires the rule. The numeric skill id comes back as a skill name, and
        // LowestHp picks p2 at 20 HP over p1 at 90.
        Assert.True(GambitRuleEvaluator.TrySelectAction(boss, room, null, out var first));
        Assert.Equal(("龙卷雨击", "p2"), (first!.SkillId, first.TargetInstanceId));
        // With its one cast used, the rule is skipped and skill 10001 is chosen instead, still
        // aimed at p2. Cast counts therefore persist in the room between calls.
        Assert.True(GambitRuleEvaluator.TrySelectAction(boss, room, null, out var second));
        Assert.Equal(("10001", "p2"), (second!.SkillId, second.TargetInstanceId));

        // The protected child is bound to the same profile, yet it is expected to defend.
        Assert.True(GambitRuleEvaluator.TrySelectAction(room.Player2.Characters[1], room, null, out var child));
        Assert.Equal(BattleActionType.Defend, child!.Type);
        // A player-side unit has no bound slot, so no action is selected.
        Assert.False(GambitRuleEvaluator.TrySelectAction(room.Player1.Characters[0], room, null, out _));
    }

    [Fact]
    public void Battle_end_event_counts_a_rescued_child_as_an_ally_win()
    {
        var room = BoundRoom("default_phys");
        // The boss is still alive as a hostile enemy, so the protected child alone does not
        // trigger an ally win.
        var protectedCheck = GambitRuleEvaluator.EvaluateNeutralProtectedState(room);
        Assert.Equal((true, false, 1), (protectedCheck.HasProtectedUnits, protectedCheck.ShouldTriggerImmediateAllyWin, protectedCheck.AliveHostileEnemyCount));

        room.Player2.Characters[0].Hp = 0;
        GambitRuleEvaluator.RecordCapturedPetTemplate(room, 2001);
        // A blank battle id and an empty winner are passed in. The event still takes its id from
        // the room and reports a victory, which follows from the boss being dead.
        var ev = GambitRuleEvaluator.BuildBattleEndedEvent(room, " ", 42, winner: "");
        Assert.True(ev.IsVictory);
        Assert.False(ev.IsWipe);
        Assert.Equal(("room-b", "enc_b", 3, 1), (ev.BattleId, ev.EncounterId, ev.TurnCount, ev.SurvivedProtectedUnitCount));
        Assert.Equal(new[] { "blood_boss" }, ev.KilledArchetypeIds);
        Assert.Equal(new[] { "t_boss" }, ev.KilledUnitTemplateIds);
        Assert.Equal(new[] { "2001" }, ev.CapturedPetTemplateIds);
        // The surviving protected child adds the rescued_child bonus tag.
        Assert.Contains("rescued_child", ev.BonusTags!);

        // A room with no bound metadata reports its encounter as wild. With its only player at 0
        // HP and Enemy as the winner, it counts as both a loss and a wipe.
        var wild = new BattleRoom();
        wild.Player1.Characters.Add(Unit("p", BattleSide.Player1, 0));
        var lost = GambitRuleEvaluator.BuildBattleEndedEvent(wild, "b1", 1, "Enemy");
        Assert.Equal((false, true, "wild"), (lost.IsVictory, lost.IsWipe, lost.EncounterId));
    }

    [Fact]
    public void Mechanism_true_body_kill_wins_and_unknown_affixes_do_nothing()
    {
        var room = new BattleRoom { RoomId = "room-m", CurrentRound = 1 };
        // The units are placed only in the action bar, with slot indexes 1 and 2; that is where
        // the true-body lookup below finds them.
        room.ActionBarOrder.AddRange(new[] { Unit("e1", BattleSide.Player2, 100, 1), Unit("e2", BattleSide.Player2, 100, 2) });
        Assert.False(MechanismGhostAffixEvaluator.EvaluateMechanismWinOrEscape(room).ShouldFinalizeBattle);

        // Room state is created on first access and reused afterwards, so the rules set on it here
        // are seen by the evaluator calls that follow.
        var state = GambitRuleEvaluator.GetOrCreateRoomState(room);
        state.BattleRules = new EncounterBattleRulesV2 { AffixTags = new() { "no_such_affix" } };
        // An unknown affix tag is dropped rather than reported.
        Assert.Empty(MechanismGhostAffixEvaluator.GetEffectiveAffixes(state));

        // The tag is written in upper case, so affix matching ignores case.
        state.BattleRules = new EncounterBattleRulesV2 { AffixTags = new() { "TRUE_BODY_KILL_WIN" } };
        var cfg = MechanismGhostAffixEvaluator.FindAffix(state, MechanismAffixIds.TrueBodyKillWin)!;
        // The record copy with TrueBodySlotIndex 2 makes e2 the true body.
        var trueBody = MechanismGhostAffixEvaluator.ResolveOrAssignTrueBodyUnit(room, state, cfg with { TrueBodySlotIndex = 2 });
        Assert.Equal("e2", trueBody!.InstanceId);
        Assert.False(MechanismGhostAffixEvaluator.EvaluateMechanismWinOrEscape(room).ImmediateAllyWin);

        // Killing the true body is expected to end the battle at once as an ally win, with the
        // winner overridden to Ally.
        trueBody.Hp = 0;
        var result = MechanismGhostAffixEvaluator.EvaluateMechanismWinOrEscape(room);
        Assert.Equal((true, true, "Ally"), (result.ImmediateAllyWin, result.ShouldFinalizeBattle, result.WinnerOverride));
    }
}
