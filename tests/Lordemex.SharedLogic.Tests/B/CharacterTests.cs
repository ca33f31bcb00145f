/*
 * Fixes the exact outputs of character-side rules, from stat derivation and bag stacking to item
 * badges, garment mapping, durability and scene lookups. Each test builds plain inputs, calls
 * static helpers or a PlayerData, and compares against literal numbers and strings. Changing a
 * formula or table therefore means changing these values too.
 */
using System.Text.Json;
using Lordemex.SharedLogic.Character;
using Lordemex.SharedLogic.Character.Data;
using Xunit;

namespace Lordemex.SharedLogic.Tests.B;

public class CharacterTests
{
    [Fact]
    public void Derived_stats_follow_the_race_formulas_and_stay_put_on_a_repeat_call()
    {
        // Race 0 has a third cultivation level of 5 and equipment adding 30 HP and 7 magic damage.
        // Calculate runs twice, and the results must equal a single run rather than add up.
        var ch = new CharacterData { Race = 0, CultivationLevels = new[] { 0, 0, 5, 0 }, EquipBonus = new EquipBonus { Hp = 30, MagicDamage = 7 } };
        AttributeCalculator.Calculate(ch);
        AttributeCalculator.Calculate(ch);
        var d = ch.Derived;
        Assert.Equal((50, 46, 15, 10, 16, 20), (d.Hit, d.Damage, d.Defense, d.Speed, d.Spirit, d.Dodge));
        // Worked: 150 + 5 × 4 + 30 = 200, so each level of the third cultivation adds 4 HP on top
        // of the equipment HP.
        Assert.Equal(150 + 5 * 4 + 30, d.MaxHp);
        Assert.Equal(110, d.MaxMp);
        Assert.Equal(7, d.MagicDamage);

        // A null Derived and a null EquipBonus must not break Calculate, and a three-element
        // cultivation array is accepted. Race 1 gets hit 52 against 50 for race 0.
        var elf = new CharacterData { Race = 1, CultivationLevels = new int[3], Derived = null!, EquipBonus = null! };
        AttributeCalculator.Calculate(elf);
        Assert.Equal(52, elf.Derived.Hit);
        // An unknown race number, 9, falls back to the same hit as race 0.
        var unknown = new CharacterData { Race = 9, CultivationLevels = new int[3] };
        AttributeCalculator.Calculate(unknown);
        Assert.Equal(50, unknown.Derived.Hit);
    }

    [Fact]
    public void Exp_table_covers_levels_1_to_176()
    {
        // Level 1 needs 40 by default and 50 with the second argument 2. Levels outside 1..176
        // return long.MaxValue instead of throwing, and the last two levels still rise.
        Assert.Equal(40, AttributeCalculator.GetExpForLevel(1));
        Assert.Equal(50, AttributeCalculator.GetExpForLevel(1, 2));
        Assert.Equal(long.MaxValue, AttributeCalculator.GetExpForLevel(0));
        Assert.Equal(long.MaxValue, AttributeCalculator.GetExpForLevel(177));
        Assert.True(AttributeCalculator.GetExpForLevel(176) > AttributeCalculator.GetExpForLevel(175));
    }

    [Fact]
    public void Bag_merges_stacks_up_to_the_limit_then_uses_empty_slots_until_full()
    {
        // The first 60 fills a fresh slot. The second 60 tops that stack up to 99 and puts the
        // remaining 21 in the next slot: 60 + 60 = 99 + 21.
        var player = new PlayerData("acc", "青云");
        Assert.True(player.AddItem(new ItemEntry { ItemId = "金创药", Count = 60, Stackable = true }));
        Assert.True(player.AddItem(new ItemEntry { ItemId = "金创药", Count = 60, Stackable = true }));
        var slots = player.Bags[0].Slots;
        Assert.Equal((99, 21), (slots[0].Count, slots[1].Count));

        // A one-slot bag takes the first non-stacking item. AddItem then reports the second as
        // false rather than throwing.
        player.Bags[0] = new InventoryBag(1);
        Assert.True(player.AddItem(new ItemEntry { ItemId = "青龙刀" }));
        Assert.False(player.AddItem(new ItemEntry { ItemId = "青龙刀" }));

        // Page StoragePageCount is past the end and reads as null. Writing slot StoragePageSize on
        // page 0 must not throw.
        Assert.Null(player.GetStorageSlot(PlayerData.StoragePageCount, 0));
        player.SetStorageSlot(0, PlayerData.StoragePageSize, new ItemEntry());
        player.SetStorageSlot(1, 2, new ItemEntry { ItemId = "x" });
        Assert.Equal("x", player.GetStorageSlot(1, 2).ItemId);
    }

    [Fact]
    public void Storage_auto_target_merges_equal_instances_else_takes_the_first_free_slot()
    {
        // Slot 2 holds 10 of item 5 with instance data, and slot 0 holds a full 99 of item 5
        // without any.
        var occupied = new[]
        {
            new StackPlacement.Occupied(2, 5, 10, "{\"a\":1,\"b\":[1,2]}"),
            new StackPlacement.Occupied(0, 5, 99, null),
        };
        // Reordered properties and 1 against 1.0 still count as the same instance, so slot 2 is
        // chosen. Swapping the array order makes the instances differ, so the first free slot, 1,
        // is taken instead.
        Assert.Equal(2, StackPlacement.FindAutoTarget(occupied, 4, 5, "{\"b\":[1,2],\"a\":1.0}", 99));
        Assert.Equal(1, StackPlacement.FindAutoTarget(occupied, 4, 5, "{\"b\":[2,1],\"a\":1}", 99));
        // With one slot in total and slot 0 already taken, no target exists and -1 comes back.
        Assert.Equal(-1, StackPlacement.FindAutoTarget(occupied, 1, 6, null, 99));
        // Null and empty instance strings compare equal, while two unparsable strings do not.
        Assert.True(StackPlacement.InstanceEqual(null, ""));
        Assert.False(StackPlacement.InstanceEqual("{bad", "{worse"));
        // For these values, a true first flag gives a limit of 1 whatever the rest, and false
        // passes the third value through.
        Assert.Equal(1, ItemStackPolicy.LimitRule(true, 2, 50));
        Assert.Equal(1, ItemStackPolicy.LimitRule(true, 0, 0));
        Assert.Equal(30, ItemStackPolicy.LimitRule(false, 0, 30));
    }

    [Fact]
    public void Corner_badges_show_stack_caption_quality_and_quest_tag()
    {
        // 12345 is shown as "1.2万" (12345 / 10000 = 1.2345, cut to one decimal). The "等级" value 5
        // becomes "5级" at the bottom with no top-right tag.
        var gem = ItemBadgeRuleFormatter.ResolveFromJson("红宝石", "{\"等级\":5}", rawStack: "12345");
        Assert.Equal("1.2万", gem.Stack);
        Assert.Equal("5级", gem.BottomText);
        Assert.Null(gem.TopRightText);
        Assert.Equal("5", gem.NormalizedLevel);

        // A count of 1 shows no stack text, and the "品质" value 80 becomes "80品".
        var food = ItemBadgeRuleFormatter.ResolveFromJson("佛跳墙", "{\"品质\":80}", rawStack: "1");
        Assert.Null(food.Stack);
        Assert.Equal("80品", food.BottomText);

        // A non-stackable quest item shows its type at the bottom and "任务" top right, with no
        // stack text despite RawStack "5".
        var generic = ItemBadgeRuleFormatter.Resolve(new ItemBadgeInput("杂物", RawQuality: "60", RawType: "符纸", IsQuestItem: true, IsStackable: false, RawStack: "5"));
        Assert.Null(generic.Stack);
        Assert.Equal("符纸", generic.BottomText);
        Assert.Equal("任务", generic.TopRightText);
        Assert.True(generic.IsQuest);

        // Broken instance JSON still shows the raw stack and leaves the bottom text null.
        var broken = ItemBadgeRuleFormatter.ResolveFromJson("红宝石", "{not json", rawStack: "3");
        Assert.Equal(("3", null), (broken.Stack, broken.BottomText));
    }

    [Fact]
    public void Garment_and_body_rules_map_actions_parts_and_mapping_need()
    {
        var garment = new OfficialGarmentMappingRules
        {
            ActionByRoleEquipment = { [1] = new() { [200] = new() { ["walk"] = "walk_skirt" } } },
            EquipmentByAction = { ["attack"] = new() { [300] = 301 } },
            EquipmentWhenRiding = { [300] = 310 },
            ConditionalActions = new[]
            {
                new OfficialGarmentMappingRules.ConditionalRule
                {
                    Roles = new[] { 1 }, Actions = { ["stand"] = "stand_fan" },
                    Groups = new[] { new[] { new OfficialGarmentMappingRules.Condition { Slot = "weapon", Equipment = new[] { 9 } } } },
                },
            },
        };
        // Role 1 wearing 200 maps "walk" to "walk_skirt". The other equipment, 100, does not block
        // the match.
        Assert.Equal("walk_skirt", garment.Action(1, new[] { 100, 200 }, "walk"));
        // The conditional rule applies only when the weapon is in its list (9). Weapon 8 leaves
        // the action name as given.
        Assert.Equal("stand_fan", garment.Action(1, Array.Empty<int>(), "stand", weapon: 9));
        Assert.Equal("stand", garment.Action(1, Array.Empty<int>(), "stand", weapon: 8));
        // Part 300 in "attack" maps to 301, but while riding the EquipmentWhenRiding entry wins
        // and gives 310.
        Assert.Equal(301, garment.Part(1, 300, "attack", riding: false));
        Assert.Equal(310, garment.Part(1, 300, "attack", riding: true));

        var body = new OfficialBodyMappingRules { LegacyEquipment = { 32 }, Actions = { "fly" } };
        // Equipment 37 needs no mapped body and 48 does. An action listed in Actions ("fly") needs
        // one even with no equipment.
        Assert.False(body.RequiresMapped(1, "walk", new[] { 37 }));
        Assert.True(body.RequiresMapped(1, "walk", new[] { 48 }));
        Assert.True(body.RequiresMapped(1, "fly", Array.Empty<int>()));
    }

    [Fact]
    public void Durability_wear_repair_and_level_requirement_follow_the_effects()
    {
        // "永不磨损" forces zero wear even alongside "坚固". A negative second value also gives zero,
        // while menpaiCoef: 0 still leaves a wear of 1.0.
        Assert.Equal(2.0, EquipDurabilityRule.WearAmount(true, 8, 20, 0, null));
        Assert.Equal(0.5, EquipDurabilityRule.WearAmount(false, 0, 0, 10, new[] { "坚固" }));
        Assert.Equal(0, EquipDurabilityRule.WearAmount(true, 8, 0, 0, new[] { "坚固", "永不磨损" }));
        Assert.Equal(0, EquipDurabilityRule.WearAmount(true, -8, 0, 0, null));
        Assert.Equal(1.0, EquipDurabilityRule.WearAmount(true, 8, 0, 0, null, menpaiCoef: 0));
        // "易修理" gives 80 when not pearl-qualified. PearlQualified(60, 60) raises the rate to 100.
        Assert.Equal(80, EquipDurabilityRule.RepairSuccessRate(false, new[] { "易修理" }));
        Assert.Equal(100, EquipDurabilityRule.RepairSuccessRate(EquipDurabilityRule.PearlQualified(60, 60), null));
        Assert.Equal(900, EquipDurabilityRule.RepairCost(10, 97.7, 100));
        Assert.True(EquipDurabilityRule.RepairLocked(3));
        // "简易" plus "超级简易" bring 30 down to 5. "超级简易" alone brings 10 to 0, and "无级别限制" clears a
        // 160 requirement.
        Assert.Equal(5, EquipWearRule.EffectiveLevelRequire(30, new[] { "简易", "超级简易" }));
        Assert.Equal(0, EquipWearRule.EffectiveLevelRequire(10, new[] { "超级简易" }));
        Assert.Equal(0, EquipWearRule.EffectiveLevelRequire(160, new[] { "无级别限制" }));
    }

    [Fact]
    public void Minimap_lookup_finds_known_scenes_only()
    {
        // Scene 1001 resolves to a file and hash. Scene -1 is unknown and leaves the file null.
        Assert.True(MinimapData.TryGet(1001, out var file, out var hash));
        Assert.Equal(("界面修复.wdf", 3388997633u), (file, hash));
        Assert.False(MinimapData.TryGet(-1, out file, out _));
        Assert.Null(file);
    }
}
