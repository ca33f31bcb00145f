/*
 * Tests battle runtime pieces end to end through their public calls. These cover action-bar
 * prediction and snapshots, building a room from lineup data, turning a recorded event stream into
 * an action script and checking it against live HP, chain-queue merging and wire format, and room
 * queries, unit skills and log silencing. Each test builds its own room or objects; the logging
 * test swaps the static logger and restores it in a finally block.
 */
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.ATB;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.BattleProcess.Entities;
using Lordemex.SharedLogic.BattleProcess.Protocol;
using Lordemex.SharedLogic.BattleProcess.Scene;
using Lordemex.SharedLogic.BattleProcess.Script;
using Lordemex.SharedLogic.BattleProcess.Stream;
using Xunit;

namespace Lordemex.SharedLogic.Tests.A;

public class BattleFlowTests
{
    [Fact]
    public void Action_bar_prediction_moves_between_snapshots_and_snapshots_reset_it()
    {
        // Unit 1 gets speed 100 and unit 0 gets speed 0; the test expects only one cached speed
        // afterwards.
        var bar = new ActionBarPredictorBridge();
        bar.OnSpeedChanged(1, 100);
        bar.OnSpeedChanged(0, 500);
        // Ticks of 50 and then 0 give unit 1 a predicted progress of 18.
        bar.Tick(50);
        bar.Tick(0);
        Assert.Equal(18f, bar.GetProgress(1));
        Assert.Equal(1, bar.SpeedCacheCountForTest);

        // A snapshot replaces predicted progress outright: unit 1 jumps to 500 and unit 2 starts
        // at 40.
        bar.OnSnapshot(new ActionBarSnapshot { AllUnitsProgress = new() { [1] = 500f, [2] = 40f } }, 1000);
        Assert.Equal(500f, bar.GetProgress(1));
        // After 100 more, unit 1 is at 536, an advance of 36; that is the same rate as 18 per 50
        // before the snapshot. Unit 2 has no speed, so it stays at 40.
        bar.Tick(100);
        Assert.Equal(536f, bar.GetProgress(1));
        Assert.Equal(40f, bar.GetProgress(2));

        // Non-finite or too-small runway inputs are expected to end up as anchor 0, floor 5 and
        // span 140.
        bar.ConfigureRunway(double.NaN, baseFloor: 1, curveSpan: double.PositiveInfinity);
        Assert.Equal((0d, 5d, 140d), (bar.SpeedAnchor, bar.BaseFloor, bar.CurveSpan));
        // With anchor 80, a unit of speed 80 is expected to advance at rate 100.
        bar.ConfigureRunway(80);
        Assert.Equal(100d, bar.ComputeEffectiveRate(80), 6);
    }

    [Fact]
    public void Lineup_fills_the_room_with_units_numbers_formation_hp_and_statuses()
    {
        // Two player characters are placed, but only id 7 has data, so the test expects a single
        // character. The pet belongs to character 7, and side 2 starts at 30% HP.
        var data = new LineupSetupData
        {
            Placements =
            {
                new() { Side = "player", EntityType = "character", SlotIndex = 0, EntityId = 7 },
                new() { Side = "player", EntityType = "character", SlotIndex = 1, EntityId = 99 },
                new() { Side = "enemy", EntityType = "enemy", SlotIndex = 0, EntityId = 1 },
                new() { Side = "player", EntityType = "pet", SlotIndex = 0, EntityId = 70 },
            },
            PlayerCharacters =
            {
                new() { Id = 7, Name = "甲", School = "大唐官府", Model = "剑侠客", WeaponModel = "剑", Level = 60, Constitution = 100,
                    Skills = { new() { Name = "反击", Level = 60, Source = "师门" }, new() { Name = "破血", Source = "装备特效" } },
                    MeridianJson = "{\"meridian_stream\":\"破军\",\"meridians\":{\"奇经_超级战意\":1},\"meridian_skill_level_bonus\":{\"反击\":5}}" },
            },
            Enemies = { new() { Id = 1, Name = "山贼", Model = "山贼", Level = 100, Hp = 5000, 物伤减少 = 0.755, Skills = { "偷袭" } } },
            PlayerPets = { new() { Id = 70, OwnerCharacterId = 7, Name = "龟", Model = "大海龟", Level = 10, Skills = { "反击" } } },
            FormationSide1 = "天覆阵",
            InitialHpPercentSide2 = 30,
            Seed = 1234,
            InitialStatuses = { new() { Side = "side1", SlotIndex = -1, StatusName = "加速" }, new() { Side = "side9", StatusName = "加速" } },
        };
        var room = new BattleRoom();
        LineupBattleFixture.Build(room, data);

        var ch = Assert.Single(room.Player1.Characters);
        // The model key joins the model and weapon with a hyphen; the max HP of 8000 comes from
        // the character's stats.
        Assert.Equal(("剑侠客-剑", 3, 8000, 1), (ch.ModelKey, ch.WeaponSubClass, ch.MaxHp, ch.Number));
        Assert.Contains("破血", ch.EquipEffects);
        // Only 反击 yields a catalog id (11035); 破血, sourced from an equipment effect, shows up in
        // EquipEffects instead.
        Assert.Equal(new[] { 11035 }, ch.OwnedSkillIds());
        Assert.Equal(("破军", 1), (ch.MeridianStream, ch.Meridians["奇经_超级战意"]));
        // With PlayerId set, 反击 reads as 65, which is the 60 learned plus the meridian bonus of 5.
        ch.PlayerId = 1;
        Assert.Equal(65, ch.GetSkillLevel("反击"));

        var enemy = Assert.Single(room.Player2.Pets);
        // The enemy is placed among Player2's pets. Its HP is 1500, which is 30% of 5000, and the
        // room takes seed 1234.
        Assert.Equal((2, 1500, 1234), (enemy.Number, enemy.Hp, room.Seed));
        // A level-100 monster with no cultivation given gets the derived value.
        Assert.Equal(8, enemy.Derived.AttackCultivation);
        // The enemy's 物伤减少 of 0.755 appears as a status field with the whole-percent value 75.
        Assert.Equal(75L, enemy.Statuses.Single(s => s.Name == "物伤减少态").Fields["减伤系数百分"]);

        var pet = Assert.Single(room.Player1.Pets);
        Assert.Equal((3, 6), (pet.Number, pet.FormationSlot));
        Assert.Equal(new[] { pet }, room.Player1.GetPetsByOwner(7));
        Assert.Same(ch, room.Player1.GetCharacter(7));
        // Side 2 has no formation given and is expected to default to 普通.
        Assert.Equal(("天覆阵", "普通"), (room.Player1.FormationName, room.Player2.FormationName));
        // Slot -1 on side1 applies 加速 to both player units with duration 999; the status for side9
        // reaches no one.
        Assert.Equal(2, room.Player1.Characters.Concat<BattleUnit>(room.Player1.Pets).Count(u => u.Statuses.Any(s => s.Name == "加速" && s.RemainingDuration == 999)));
        Assert.DoesNotContain(enemy.Statuses, s => s.Name == "加速");
    }

    /// <summary>
    /// Builds a room with attacker number 1 and target pet number 2 at 1000 HP, which StreamJson
    /// refers to.
    /// </summary>
    private static (BattleRoom room, BattleUnit target) Duel()
    {
        var room = new BattleRoom { RoomId = "r1" };
        room.ActionBarOrder.Add(new BattleCharacter { Number = 1, Hp = 900, Side = BattleSide.Player1 });
        var target = new BattlePet { Number = 2, Hp = 1000, Side = BattleSide.Player2 };
        room.ActionBarOrder.Add(target);
        return (room, target);
    }

    /// <summary>
    /// Contains one damage event, the matching HP change from 1000 to 700, and an unknown event
    /// type that the stream must still keep.
    /// </summary>
    private const string StreamJson = """
        {"schema_version":"1.0","battle_id":"r1","round":1,"turn_actor_id":"1","events":[
          {"id":1,"type":"damage","fields":{"to":2,"from":1,"amount":300,"kind":"physical"}},
          {"id":2,"type":"hp_changed","fields":{"unit_id":2,"old_hp":1000,"new_hp":700}},
          {"id":3,"type":"no_such_event","fields":{}}]}
        """;

    [Fact]
    public void Recorder_builds_the_action_script_from_a_stream_read_back_from_json()
    {
        var stream = BattleEventStream.Deserialize(StreamJson);
        // A serialize-and-deserialize round trip keeps all three events, the unknown one included.
        var again = BattleEventStream.Deserialize(stream.Serialize(indented: true));
        Assert.Equal(("r1", 3, "physical"), (again.BattleId, again.Events.Count, again.Events[0].Fields["kind"].ToString()));

        var (room, target) = Duel();
        var rec = new ActionScriptRecorder(room, 1, 1, "普攻", "attack");
        rec.BeginStrike(null!, "simultaneous", new[] { target });
        // The live HP is set to 700 to match the stream's new_hp before Complete checks it.
        target.Hp = 700;
        foreach (var ev in again.Events) rec.Record(ev);
        var script = rec.Complete();

        var hit = Assert.Single(Assert.Single(script.Root.Strikes).Hits);
        // Damage is recorded as a negative amount (-300), with the HP left after the hit.
        Assert.Equal((2, -300L, 700, "physical"), (hit.Target, hit.Amount, hit.HpAfter, hit.DamageKind));
        Assert.Contains("\"r1\"", JsonSerializer.Serialize(script));
    }

    [Fact]
    public void Recorder_refuses_a_script_whose_recorded_hp_differs_from_the_live_hp()
    {
        var (room, target) = Duel();
        var rec = new ActionScriptRecorder(room, 1, 1, "普攻", "attack");
        foreach (var ev in BattleEventStream.Deserialize(StreamJson).Events) rec.Record(ev);
        // The live HP of 650 differs from the recorded 700, so Complete is expected to throw.
        target.Hp = 650;
        Assert.Throws<InvalidOperationException>(() => rec.Complete());
    }

    [Fact]
    public void Chain_queue_stacks_merges_and_replaces_by_source_and_target()
    {
        var q = new ChainQueue();
        q.Enqueue(new ActionContext { SourceUnitId = "a", TargetUnitId = "x", Damage = 100 });
        q.Enqueue(new ActionContext { SourceUnitId = "b", TargetUnitId = "x", Damage = 10 });
        // The test expects the four enqueues to leave two entries, with damages 25 and 150 in that
        // order.
        q.Enqueue(new ActionContext { SourceUnitId = "a", TargetUnitId = "x", Damage = 50, QueueMode = ChainQueueMode.MergeSameTarget });
        q.Enqueue(new ActionContext { SourceUnitId = "b", TargetUnitId = "x", Damage = 10, QueueMode = ChainQueueMode.MergeSameTargetRecursive });
        Assert.Equal(new[] { 25L, 150L }, q.Snapshot().Select(c => c.Damage));
        // ReplaceExisting is expected to put the replacement last; the entry dequeued next is
        // flagged as an extra action.
        var replacement = new ActionContext { SourceUnitId = "a", TargetUnitId = "x", Damage = 1, QueueMode = ChainQueueMode.ReplaceExisting };
        q.Enqueue(replacement);
        Assert.Same(replacement, q.Snapshot().Last());
        Assert.True(q.Dequeue().IsExtraAction);

        // Sixty enqueues with distinct sources are expected to stop at MAX_QUEUE_SIZE entries.
        for (int i = 0; i < 60; i++) q.Enqueue(new ActionContext { SourceUnitId = "s" + i });
        Assert.Equal(ChainQueue.MAX_QUEUE_SIZE, q.Count);

        // The queue mode travels as a snake_case string, and an unknown name fails
        // deserialization.
        var wire = JsonSerializer.Serialize(new ActionContext { QueueMode = ChainQueueMode.MergeSameTargetRecursive });
        Assert.Contains("\"merge_same_target_recursive\"", wire);
        Assert.Equal(ChainQueueMode.MergeSameTargetRecursive, JsonSerializer.Deserialize<ActionContext>(wire)!.QueueMode);
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<ActionContext>("{\"queue_mode\":\"sideways\"}"));
    }

    /// <summary>
    /// Lines is locked on write and read because the logger is static and shared.
    /// </summary>
    private sealed class ListLogger : IBattleLogger
    {
        public readonly List<string> Lines = new();
        public void Log(BattleLogLevel level, string message, Exception exception) { lock (Lines) Lines.Add(level + ":" + message); }
    }

    [Fact]
    public void Room_queries_unit_skills_and_logging()
    {
        var room = new BattleRoom();
        var master = new BattleCharacter { CharacterId = 42, Hp = 10, Sect = "龙宫", Side = BattleSide.Player1, Position = 2, PlayerId = 5 };
        var pet = new BattlePet { Hp = 10, Side = BattleSide.Player1, Position = 4 };
        var dead = new BattleCharacter { Hp = 0, Sect = "龙宫", Side = BattleSide.Player1, Position = 3 };
        room.ActionBarOrder.AddRange(new BattleUnit[] { master, pet, dead });
        // Numbers are assigned in list order, so master is number 1; the pet's owner is then
        // linked by that number.
        room.AssignNumbers();
        pet.OwnerUnitNumber = master.Number;
        // The dead unit is left out of alive queries and the sect count.
        Assert.Equal(new BattleUnit[] { master, pet }, room.AllAliveUnits());
        Assert.Equal(1, room.GetSectCount((int)BattleSide.Player1, "龙宫"));
        Assert.Equal(42L, room.GetActorOwnerCharId(pet));
        Assert.Equal(new BattleUnit[] { pet }, room.GetSummonsByOwner(1));
        Assert.Empty(room.GetSummonsByOwner(0));
        Assert.Equal(new BattleUnit[] { master }, room.GetUnitsInRange(1, 1));

        master.AddSkill("反击", 30, "主动");
        Assert.True(master.HasSkill("反击"));
        Assert.Equal((30, 0), (master.GetSkillLevel("反击"), master.GetSkillLevel("")));
        // A pet without 反击 is expected to report its level plus 10 for it.
        Assert.Equal(pet.Level + 10, pet.GetSkillLevel("反击"));
        // Serializing as the base type and reading back is expected to give a BattleCharacter with
        // its id and skills.
        var back = JsonSerializer.Deserialize<BattleUnit>(JsonSerializer.Serialize<BattleUnit>(master));
        Assert.Equal((42L, "反击"), (Assert.IsType<BattleCharacter>(back).CharacterId, back!.BattleSkills[0].Name));

        var log = new ListLogger();
        BattleLog.SetLogger(log);
        try
        {
            BattleLog.Info("A-visible");
            // Inside a silent scope, Info is dropped but Error still reaches the logger.
            using (BattleLog.BeginSilentScope()) { BattleLog.Info("A-hidden"); BattleLog.Error("A-error"); }
            lock (log.Lines)
            {
                Assert.Contains("Info:A-visible", log.Lines);
                Assert.DoesNotContain("Info:A-hidden", log.Lines);
                Assert.Contains("Error:A-error", log.Lines);
            }
        }
        finally { BattleLog.SetLogger(null!); }
    }
}
