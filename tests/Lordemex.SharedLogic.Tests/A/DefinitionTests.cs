/*
 * Tests content definitions as loaded into their static registries. It covers folder loaders that
 * skip bad files, formation buff merging and counters, skill and status definitions and the menu
 * metadata derived from them, effect-step authoring, school resources, the render timeline and
 * lifecycles, UI command mapping, and pet storage, mapping and auto commands. Most inputs are
 * written to fresh temporary folders by Folder.
 */
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.AI;
using Lordemex.SharedLogic.BattleProcess.AI.Data;
using Lordemex.SharedLogic.BattleProcess.Entities;
using Lordemex.SharedLogic.BattleProcess.Formation;
using Lordemex.SharedLogic.BattleProcess.Formation.Data;
using Lordemex.SharedLogic.BattleProcess.Item;
using Lordemex.SharedLogic.BattleProcess.Item.Data;
using Lordemex.SharedLogic.BattleProcess.Scene;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Registry;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.StatusVisual;
using Lordemex.SharedLogic.BattleProcess.Service;
using Lordemex.SharedLogic.BattleProcess.Skill;
using Lordemex.SharedLogic.BattleProcess.Skill.Data;
using Lordemex.SharedLogic.BattleProcess.Status;
using Lordemex.SharedLogic.BattleProcess.Types;
using Lordemex.SharedLogic.BattleProcess.Types.Data;
using Lordemex.SharedLogic.BattleProcess.Visual;
using Xunit;

namespace Lordemex.SharedLogic.Tests.A;

public class DefinitionTests
{
    /// <summary>
    /// Writes each (file, json) pair into a new temporary directory and returns its path.
    /// </summary>
    private static string Folder(params (string file, string json)[] files)
    {
        var dir = Repo.TempDir();
        foreach (var (file, json) in files) File.WriteAllText(Path.Combine(dir, file), json);
        return dir;
    }

    [Fact]
    public void Content_folders_fill_their_registries_skipping_bad_files()
    {
        var ai = Folder(("a.json", "{\"id\":\"ai_A1\",\"类型\":\"DecisionTree\",\"决策规则\":[]}"),
                        ("noid.json", "{\"类型\":1}"), ("bad.json", "{ broken"));
        // Only a.json counts: the file without an id and the broken file are skipped without
        // throwing. Loading the same folder again is expected to return 1 again.
        Assert.Equal(1, AIJsonLoader.LoadFromDirectory(ai));
        Assert.Equal(AIType.DecisionTree, AIRegistry.Get("ai_A1").Type);
        Assert.Equal(1, AIJsonLoader.LoadFromDirectory(ai));

        var items = Folder(("i.json", "{\"id\":\"item_A1\",\"名称\":\"金创药\",\"类型\":\"NormalDrug\"}"));
        Assert.Equal(1, ItemJsonLoader.LoadFromDirectory(items));
        Assert.Equal(ItemType.NormalDrug, ItemRegistry.Get("item_A1")!.Type);
        Assert.Contains(BattleUiQueryHelpers.BuildItemSummaries(), s => s.Id == "item_A1" && s.Name == "金创药");

        var equips = Folder(("e.json", "{\"id\":\"equip_A1\",\"触发模式\":0,\"境界_等级\":3}"));
        Assert.Equal(1, EquipSkillJsonLoader.LoadFromDirectory(equips));
        // The key 境界_等级 fills RealmLevel.
        Assert.Equal(3, EquipSkillRegistry.Get("equip_A1")!.RealmLevel);

        var types = Folder(("b.json", "{\"id\":\"bt_A1\",\"战斗类型ID\":9101,\"类型\":\"Dungeon\"}"));
        Assert.Equal(1, BattleTypeJsonLoader.LoadFromDirectory(types));
        Assert.Equal(BattleCategoryType.Dungeon, BattleTypeJsonRegistry.GetByBattleTypeId(9101).Type);
    }

    [Fact]
    public void Formation_buffs_merge_all_slots_with_the_position_and_counters_come_from_the_table()
    {
        // 全位 applies to every slot and 位置2 overrides it for slot 2. The non-numeric 备注 is left out
        // of the result.
        var dir = Folder(("f.json", "{\"id\":\"测试阵A\",\"阵法增益\":{\"全位\":{\"伤害\":1.1,\"速度\":1.0},\"位置2\":{\"速度\":1.2,\"备注\":\"x\"}}}"));
        Assert.Equal(1, FormationJsonLoader.LoadFromDirectory(dir));
        var buffs = FormationBuffCalc.GetBuffs("测试阵A", 2);
        // Slot 2 gets 伤害 1.1 from 全位 and 速度 1.2 from its own entry; slot 1 keeps 速度 1.0.
        Assert.Equal(new Dictionary<string, double> { ["伤害"] = 1.1, ["速度"] = 1.2 }, buffs);
        Assert.Equal(1.0, FormationBuffCalc.GetBuffs("测试阵A", 1)["速度"]);
        // 普通 and an unknown formation both give no buffs.
        Assert.Empty(FormationBuffCalc.GetBuffs("普通", 1));
        Assert.Empty(FormationBuffCalc.GetBuffs("无此阵", 1));

        // A null opponent formation gives the neutral coefficient 1.0.
        Assert.Equal(1.10, FormationBuffCalc.GetCounterCoef("天覆阵", "地载阵"));
        Assert.Equal(1.0, FormationBuffCalc.GetCounterCoef("天覆阵", null));
        Assert.Equal(("+10%", "-5%"), (FormationBuffCalc.ToPercentText(1.1), FormationBuffCalc.ToPercentText(0.95)));
    }

    [Fact]
    public void Skill_and_status_definitions_register_and_feed_the_menu_metadata()
    {
        var skill = JsonSerializer.Deserialize<SkillDefinitionV4>("""
            {"id":"测试剑A","metadata":{"skill_id":99101,"display_name":"试剑","description":"斩","source_type":"法宝技能","rarity":"高级","category":"主动"},
             "cost":{"mp":"30","resource_costs":[{"resource":"战意","amount":"1"}]},
             "phases":[{"id":"p1","on_enter":[{"type":"DealDamage"}],"exit_when":{"guard":"true"}}],
             "transitions":[{"from":"p1","to":"p2"}],"strikes":[{"mode":"sequential"}]}
            """)!;
        SkillDefinitionV4Registry.Register(skill);
        // Registering an empty definition is expected not to throw.
        SkillDefinitionV4Registry.Register(new SkillDefinitionV4());
        // One definition is reachable under both its skill_id and its id.
        Assert.Same(skill, SkillDefinitionV4Registry.Get("99101"));
        Assert.Same(skill, SkillDefinitionV4Registry.Get("测试剑A"));
        Assert.Equal("战意", skill.Cost.ResourceCosts[0].Resource);

        SkillMetadataRegistry.Rebuild();
        var meta = SkillMetadataRegistry.Get(99101);
        // Source 法宝技能 maps to panel_法宝, and rarity 高级 to ordinal 2.
        Assert.Equal(("试剑", "斩", "主动", "panel_法宝", 2), (meta.DisplayName, meta.Tooltip, meta.CastType, meta.PanelGroup, meta.RarityOrdinal));
        Assert.Contains(meta, SkillMetadataRegistry.ByPanel("panel_法宝"));

        var status = JsonSerializer.Deserialize<StatusVisualDefinitionV4>(
            "{\"id\":\"测试毒A\",\"status_id\":99102,\"类型\":\"Seal\",\"驱散类别\":\"封印\",\"metadata\":{\"category\":\"debuff\",\"tags\":[\"毒\"]}}")!;
        StatusVisualV4Registry.Register(status);
        var got = StatusVisualV4Registry.Get(99102)!;
        // The 驱散类别 value 封印 and the 毒 tag are combined into one flag set.
        Assert.Equal(StatusEffectKind.Seal, got.Kind); // a kind given as text is kept over the category's
        Assert.Equal(DispelCategory.封印 | DispelCategory.毒, got.DispelCategory);

        var tick = new StatusVisualDefinitionV4 { Id = "测试毒B", AffectEntries = { new AffectEntry { Trigger = "OnTick" } } };
        // A status whose affect entry uses the OnTick trigger is rejected at registration.
        Assert.Throws<InvalidOperationException>(() => StatusVisualV4Registry.Register(tick));
    }

    [Fact]
    public void Effect_authors_write_steps_whose_formulas_read_back_as_specs()
    {
        // Reads the "formula" param of a step back as a DamageFormulaSpec.
        static DamageFormulaSpec Formula(EffectStep step) => step.Params["formula"].Deserialize<DamageFormulaSpec>()!;

        var magic = Formula(new DealDamageStep(new MagicFormula("caster.灵力*1.2", CritRateBonus: 5)).ToStep());
        Assert.Equal(("magic", "caster.灵力*1.2", 5), (magic.Kind, magic.FlatFormula, magic.CritRateBonus));
        Assert.Equal("target.伤害", Formula(new DealReflectDamageStep(new ReflectFormula("target.伤害")).ToStep()).FlatFormula);

        var fixedStep = new DealFixedDamageStep(FixedFormula.FromFlat("100")).ToStep();
        var fixedSpec = Formula(fixedStep);
        // A fixed formula still produces a DealDamage step, marked IsFixed, with the flat term in
        // FixedSpec.
        Assert.Equal(("DealDamage", true, "100"), (fixedStep.Type, fixedSpec.IsFixed, fixedSpec.FixedSpec!.ExtraBaseTerm));
        var spell = Formula(new DealSpellDamageStep(new SpellFormula(new MagicDamageFormulaSpec(), Element: "水")).ToStep());
        Assert.Equal(("magic", "水", true), (spell.Kind, spell.Element, spell.MagicSpec != null));
        Assert.Equal("x*2", Formula(new DealDamageSpecStep(new DamageFormulaSpec { FlatFormula = "x*2" }).ToStep()).FlatFormula);
        // A delay given to the constructor is written as sequential_delay_sec.
        Assert.Equal(0.3, new DealDamageStep(new MagicFormula("x"), 0.3).ToStep().Params["sequential_delay_sec"].GetDouble());
        Assert.Equal(0.3, new DealSpellDamageStep(new SpellFormula(new MagicDamageFormulaSpec()), 0.3).ToStep().Params["sequential_delay_sec"].GetDouble());

        EffectAuthor[] composites =
        [
            new ConditionalStep("true", [new PlaySfxStep("a")]) { BindToLifecycle = "fx1" },
            new ParallelGroupStep(new PlaySfxStep("a")) { BindToLifecycle = "fx1" },
            new SequenceGroupStep(new PlaySfxStep("a")) { BindToLifecycle = "fx1" },
        ];
        // Each composite step keeps its lifecycle binding and a reference to the author that built
        // it.
        foreach (var author in composites)
        {
            var step = author.ToStep();
            Assert.Equal("fx1", step.BindToLifecycle);
            Assert.Same(author, step.Author);
        }

        var seal = new AddStatusStep("封", Duration: "3", SealGated: true).ToStep();
        Assert.Equal(("封", "3", true), (seal.Params["status_name"].GetString(), seal.Params["duration"].GetString(), seal.Params["seal_gated"].GetBoolean()));
        // An omitted optional value is left out of Params entirely.
        Assert.False(seal.Params.ContainsKey("value"));
        // Relaxed escaping keeps 封 literal in the JSON so Contains can match it.
        Assert.Contains("\"status_name\":\"封\"", JsonSerializer.Serialize(seal, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
    }

    [Fact]
    public void School_resources_resolve_names_aliases_and_sub_keys_and_extend_the_formula_whitelist()
    {
        var will = BattleResourceRegistry.Get("will_points")!;
        Assert.Equal(("战意", 6), (will.Name, will.Cap));
        var stack = Assert.IsType<CritLevelStack>(Assert.Single(will.ConsumeEffects));
        // Consuming 战意 is expected to feed the HanZhan crit stack, capped at 6.
        Assert.Equal((HanZhanArtifact.Name, 6), (stack.Name, stack.MaxStacks));
        Assert.Equal(0.2, Assert.IsType<ResultCoefPerPoint>(Assert.Single(BattleResourceRegistry.Get("超级战意")!.ConsumeEffects)).CoefPerPoint);
        Assert.Equal("金", BattleResourceRegistry.ResolveSubKey("五行珠·金").sub);
        // A sub-key needs both a known base and a non-empty suffix: "五行珠·" and "战意·金" resolve to
        // no definition.
        Assert.Null(BattleResourceRegistry.ResolveSubKey("五行珠·").def);
        Assert.Null(BattleResourceRegistry.ResolveSubKey("战意·金").def);
        Assert.Null(BattleResourceRegistry.Get(""));
        // Registering a duplicate resource name throws.
        Assert.Throws<InvalidOperationException>(() => BattleResourceRegistry.Register(new BattleResourceDef { Name = "战意" }));

        var unit = new BattlePet();
        unit.ExtraData[HanZhanArtifact.AmountKey] = 30;
        // An amount without stacks gives no bonus; with 4 stacks the bonus is 120.
        Assert.Equal(0, HanZhanArtifact.CritLevelBonus(unit));
        unit.ExtraData[HanZhanArtifact.StackKey] = 4;
        Assert.Equal(120, HanZhanArtifact.CritLevelBonus(unit));

        // Only foo is unknown, and it is reported once even though it appears twice.
        Assert.Equal(new[] { "foo" }, FormulaVariableWhitelist.FindUnknownMembers("caster.攻击修炼*0.02 + caster.zhou_yu + caster.foo - target.foo"));
    }

    [Fact]
    public void Render_timeline_fires_events_when_due_and_rejects_frame_anchors()
    {
        var order = JsonSerializer.Deserialize<SkillRenderOrder>("""
            {"并行通道":[{"t_anchor":"t=0.5s","events":[
              {"channel":"animation","type":"switch_action","id":"a1"},
              {"channel":"","type":"play_sfx"},{"channel":"天空","type":"play_sfx"}]}]}
            """)!;
        var timeline = new RenderTimeline();
        timeline.Schedule(order, new List<SpliceEntry> { new() { EffectName = "fx_雷", Delay = 0.2 } });
        // Of the three JSON events plus one splice, only two are scheduled.
        Assert.Equal(2, timeline.EventCount);
        // Ticks accumulate: at 0.3 s the splice due at 0.2 fires, and at 0.6 s the event anchored
        // at 0.5 fires.
        var first = Assert.Single(timeline.Tick(0.3));
        Assert.Equal((RenderChannel.Effect, RenderEventType.SpawnSplice), (first.Channel, first.EventType));
        var second = Assert.Single(timeline.Tick(0.3));
        Assert.Equal((RenderEventType.SwitchAction, "a1"), (second.EventType, second.Params["__id"]));
        Assert.Empty(timeline.Tick(1));

        Assert.Equal(0.25, TimelineAnchor.Parse(" t=0.25s ").Seconds);
        // Frame-based anchors, non-"t=" forms and negative times are all rejected.
        Assert.Throws<ArgumentException>(() => TimelineAnchor.Parse("t=12帧"));
        Assert.Throws<ArgumentException>(() => TimelineAnchor.Parse("frame 3"));
        Assert.Throws<ArgumentException>(() => TimelineAnchor.Parse("t=-1s"));

        var lives = new LifecycleRegistry();
        var woke = 0;
        lives.WaitFor("fx1", () => woke++);
        lives.Register("fx1");
        lives.WaitFor("fx1", () => woke++);
        lives.Unregister("fx1");
        // Both waiters have run by the end; after Unregister the id is no longer alive but is
        // still known as once registered.
        Assert.Equal((2, false, true), (woke, lives.Alive("fx1"), lives.WasEverRegistered("fx1")));
        // The cycle path repeats its starting id at the end.
        Assert.Equal(new[] { "a", "b", "a" }, LifecycleRegistry.DetectCycle(new() { ["a"] = "b", ["b"] = "a" }));
        Assert.Equal(("target", "hit"), (LifecycleId.Parse("target.hit").EntityRef, LifecycleId.Parse("target.hit").EventId));
        // An entity reference other than the accepted ones fails to parse.
        Assert.Throws<FormatException>(() => LifecycleId.Parse("boss.hit"));
    }

    [Fact]
    public void Ui_commands_become_battle_actions()
    {
        var attack = BattleUiActionBuilder.Build("attack", null!, "u2");
        // attack maps to the skill 10001 on the given target.
        Assert.Equal((BattleActionType.Skill, "10001", "u2"), (attack.Type, attack.SkillId, attack.TargetInstanceId));
        Assert.Equal("p9", BattleUiActionBuilder.Build("summon", "", "p9").TargetInstanceId);
        Assert.Equal(BattleActionType.Escape, BattleUiActionBuilder.Build("flee", null!, null!).Type);
        var unknown = BattleUiActionBuilder.Build("dance", "x", "y");
        // An unknown command still gives a Skill action, with no skill id.
        Assert.Equal((BattleActionType.Skill, ""), (unknown.Type, unknown.SkillId ?? ""));
        var pointed = JsonSerializer.Deserialize<BattleAction>(JsonSerializer.Serialize(new BattleAction { CustomPosition = (3, 4) }))!;
        Assert.Equal((3, 4), pointed.CustomPosition);
    }

    /// <summary>
    /// Records each persisted command in memory so the test can assert on what was saved.
    /// </summary>
    private sealed class MemoryPersister : IPetAutoCommandPersister
    {
        public readonly List<(string, PetAutoCommand)> Saved = new();
        public Task PersistAutoCommandAsync(string authCode, PetAutoCommand command, CancellationToken ct = default)
        { Saved.Add((authCode, command)); return Task.CompletedTask; }
    }

    /// <summary>
    /// A plain row whose property names the pet mapper reads.
    /// </summary>
    private sealed class PetRow
    {
        public long Id { get; set; } = 501;
        public int Level { get; set; } = 45;
        public string AuthCode { get; set; } = "AC501";
        public string Kind { get; set; } = "宝宝";
        public string AllocatedPointsJson { get; set; } = "{\"力量\":5}";
        /// <summary>
        /// Invalid JSON is expected to map to an empty SuperBless, not to an exception.
        /// </summary>
        public string SuperBlessJson { get; set; } = "not json";
        public string AutoCommandJson { get; set; } = "{\"下达\":true,\"类型\":\"法术\",\"目标\":3}";
    }

    [Fact]
    public async Task Pet_storage_carry_active_and_auto_command()
    {
        var storage = new PetStorageService();
        // Filling the carry list to CarryLimitPerCharacter makes the next add throw.
        for (long id = 1; id <= PetStorageService.CarryLimitPerCharacter; id++) storage.AddPetToCarry(7, id);
        Assert.Throws<InvalidOperationException>(() => storage.AddPetToCarry(7, 11));
        storage.SwitchActive(7, 1);
        // The active pet cannot be stored; storing pet 2 frees a carry slot, which pet 12 then
        // fills, so withdrawing pet 2 throws.
        Assert.Throws<InvalidOperationException>(() => storage.Store(7, 1, 1));
        storage.Store(7, 2, 1);
        Assert.Equal(new[] { 2L }, storage.GetStoragePage(1));
        // Page 4 and page 0 are out of range until a page is bought.
        Assert.Throws<ArgumentOutOfRangeException>(() => storage.Store(7, 3, 4));
        Assert.Throws<ArgumentOutOfRangeException>(() => storage.GetStoragePage(0));
        storage.AddPetToCarry(7, 12);
        Assert.Throws<InvalidOperationException>(() => storage.Withdraw(7, 2, 1));
        Assert.Throws<InvalidOperationException>(() => storage.BuyExtraPage(1, out _));
        // Buying with too little silver throws; paying ExtraPageCostSilver adds page 4 and reports
        // that cost.
        Assert.Equal(4, storage.BuyExtraPage(PetStorageService.ExtraPageCostSilver, out var cost));
        Assert.Equal(PetStorageService.ExtraPageCostSilver, cost);
        Assert.Equal(1L, storage.GetActive(7));

        var pet = BattlePet.MapPetEntityToBattlePet(new PetRow());
        Assert.Equal((501L, 45, "AC501", 5), (pet.PetId, pet.Level, pet.AuthCode, pet.AllocatedPoints["力量"]));
        Assert.Empty(pet.SuperBless);
        Assert.Equal(("法术", 3), (pet.AutoCommand.Type, pet.AutoCommand.Target));

        var persister = new MemoryPersister();
        var cmd = new PetAutoCommand { Issued = true, Type = "防御" };
        // Syncing replaces the pet's command and persists it under the pet's AuthCode.
        await new PetAutoCommandSync(persister).SyncAndPersistAsync(pet, cmd);
        Assert.Same(cmd, pet.AutoCommand);
        Assert.Equal(("AC501", cmd), Assert.Single(persister.Saved));
    }
}
