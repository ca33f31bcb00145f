/*
 * Tests shared world rules. A three-state NPC picks one page from player facts and merges that
 * page's options with the NPC's base service options. Collision layers load from a versioned JSON
 * file. The rest covers weather rolls, movement, coordinate conversion and ambient sound math.
 * Each check uses fixed inputs, and the weather test uses a seeded Random.
 */
using System.Text.Json;
using Lordemex.SharedLogic.Interoperability;
using Lordemex.SharedLogic.World;
using Lordemex.SharedLogic.WorldProcess;
using Xunit;

namespace Lordemex.SharedLogic.Tests.F;

public class WorldTests
{
    /// <summary>
    /// The idle page has no condition, the quest page needs active quest q1, and the rich page
    /// needs level 60; the base "vip" option needs a flag that no test sets.
    /// </summary>
    private const string NpcJson = """
    {"npc_id":"npc.li","default_name":"李老汉","default_model":"老者","default_title":"村民",
     "pages":[
       {"page_id":"idle","mode":"Idle","options":[{"option_id":"chat","label":"闲聊","source_kind":"idle"}]},
       {"page_id":"quest","mode":"Quest","priority":1,"condition":{"required_active_quest":"q1"},
        "display_name_override":"焦急的李老汉","greeting_text":"少侠救命！",
        "options":[{"option_id":"shop","label":"任务交付","source_kind":"quest","priority":5}]},
       {"page_id":"rich","mode":"Conditional","condition":{"min_level":60},"options":[]}],
     "base_service_options":[{"option_id":"Shop","label":"买卖","source_kind":"service"},
                             {"option_id":"vip","label":"贵宾","condition":{"required_flag":"vip"}}]}
    """;

    [Fact]
    public void Tri_state_npc_picks_the_winning_page_and_merges_options()
    {
        var profile = JsonSerializer.Deserialize<TriStateNpcProfile>(NpcJson)!;
        var facts = new PlayerFacts();

        var idle = TriStateNpcEvaluator.Resolve(profile, 1, facts);
        // The idle greeting is not in the JSON, so it comes from the evaluator's fallback.
        Assert.Equal(("idle", "李老汉", "少侠找老夫有何贵干？"), (idle.ActivePageId, idle.DisplayName, idle.GreetingText));
        // The base service option comes before the page option, and "vip" is missing because its
        // flag is absent.
        Assert.Equal(new[] { "Shop", "chat" }, idle.MergedOptions.Select(o => o.OptionId));

        // Quest state is read from a bool fact keyed "quest.active:" plus the quest id.
        facts.Bools["quest.active:q1"] = true;
        var quest = TriStateNpcEvaluator.Resolve(profile, 1, facts);
        Assert.Equal((TriStateNpcMode.Quest, "焦急的李老汉"), (quest.ActiveMode, quest.DisplayName));
        // "shop" from the quest page outranks the base "Shop" service; keys compare case-insensitively.
        Assert.Equal(new[] { "任务交付", "闲聊" }, quest.MergedOptions.Select(o => o.Label));

        facts.Ints["player.level"] = 65;
        // At level 65 the rich page (min level 60) is expected to win, even though the quest page
        // is still active.
        Assert.Equal("rich", TriStateNpcEvaluator.Resolve(profile, 1, facts).ActivePageId);
        Assert.Throws<ArgumentNullException>(() => TriStateNpcEvaluator.Resolve(profile, 1, null!));
        Assert.True(TriStateNpcEvaluator.EvaluatePredicate(null, 1, facts));
        // An item requirement with a count of 0 is expected to fail, not to pass as trivially met.
        Assert.False(TriStateNpcEvaluator.EvaluatePredicate(new PlayerFactPredicate { RequiredItemId = 7, RequiredItemCount = 0 }, 1, facts));
    }

    [Fact]
    public void Collision_grids_load_from_file_merge_floors_and_reject_bad_sizes()
    {
        using var root = new TempRoot();
        var path = Path.Combine(root.Path, "collision.json");
        // Builds one 2×2 layer for scene 1001; the cells are base64-encoded bytes, one per cell.
        string Layer(int layer, byte[] cells) =>
            $"{{\"scene_id\":1001,\"layer\":{layer},\"cols\":2,\"rows\":2,\"cell_size\":20,\"cells_b64\":\"{Convert.ToBase64String(cells)}\"}}";
        File.WriteAllText(path, $"{{\"schema_version\":1,\"layers\":[{Layer(1, new byte[] { 1, 0, 0, 0 })},{Layer(105, new byte[] { 0, 0, 2, 0 })},{Layer(106, new byte[] { 0, 1, 0, 0 })}]}}");

        var world = OfficialLayerCollision.Load(path);
        Assert.Equal(new byte[] { 1, 0, 0, 0 }, world.Get(1001, 1)!.Cells);
        // Asking for 96 is expected to return layers 105 and 106 merged cell by cell: {0,0,2,0}
        // and {0,1,0,0} give {0,1,2,0}.
        Assert.Equal(new byte[] { 0, 1, 2, 0 }, world.Get(1001, 96)!.Cells);
        // Layer 2 is not in the file, so the lookup returns null.
        Assert.Null(OfficialLayerCollision.Load(path).Get(1001, 2));

        Assert.Throws<InvalidDataException>(() => OfficialLayerCollision.LoadFromJson("{\"schema_version\":2,\"layers\":[]}"));
        // Three bytes for a 2×2 grid is rejected, as is schema version 2 at 363.
        Assert.Throws<InvalidDataException>(() => OfficialLayerCollision.LoadFromJson($"{{\"schema_version\":1,\"layers\":[{Layer(1, new byte[] { 1, 0, 0 })}]}}"));
    }

    [Fact]
    public void Weather_rolls_only_when_the_time_slot_changes_to_a_roll_point()
    {
        var rng = new Random(1);
        // A transition within the same slot, or into slot 4, keeps the weather and reports no
        // roll, whatever the random source holds.
        Assert.Equal((WeatherLogic.Rainy, false), WeatherLogic.Transition(3, 3, WeatherLogic.Rainy, rng));
        Assert.Equal((WeatherLogic.Rainy, false), WeatherLogic.Transition(3, 4, WeatherLogic.Rainy, rng));
        Assert.True(WeatherLogic.Transition(6, 7, WeatherLogic.Rainy, rng).Rolled);
        Assert.Equal(("雪", "现在开始下雪了"), (WeatherLogic.Name(3), WeatherLogic.AnnounceText(3)));
        // An unknown value 9 takes the sunny name, and unknown text maps to Sunny.
        Assert.Equal(("晴", WeatherLogic.Sunny), (WeatherLogic.Name(9), WeatherLogic.Value("冰雹")));
    }

    [Fact]
    public void Motion_coordinate_and_ambience_math()
    {
        Assert.Equal(2 * WorldMotionRules.Speed(false, false), WorldMotionRules.Speed(true, false));
        // The second flag cancels the doubling that the first flag gives.
        Assert.Equal(WorldMotionRules.Speed(false, false), WorldMotionRules.Speed(true, true));
        Assert.Equal((1, 0), WorldMotionRules.Offset(WorldMotionRules.Heading(1, 0)));
        Assert.Equal((0, 1), WorldMotionRules.Offset(WorldMotionRules.Heading(0, 5)));
        double x = 0, y = 0;
        WorldMotionRules.AdvanceAxis(ref x, ref y, 3, 4, 2.5);
        // Moving 2.5 toward (3,4), which is 5 away, covers half the distance, giving (1.5, 2.0).
        Assert.Equal((1.5, 2.0), (x, y));

        Assert.Equal((5, 29), OfficialMapCoordinates.ToInternalGrid(600, 5, 0));
        // The y value 0 maps to 29 and back, so the conversion flips the vertical axis.
        Assert.Equal((5, 0), OfficialMapCoordinates.ToOfficialGrid(600, 5, 29));

        Assert.Equal(0.25f, WorldEnvironmentMath.ComputeAmbientSoundGain(0, 0, 50, 0, 100, 50), 3);
        // A zero value in the fifth argument yields a gain of 0 instead of dividing by zero.
        Assert.Equal(0f, WorldEnvironmentMath.ComputeAmbientSoundGain(0, 0, 0, 0, 0, 50));
        Assert.Equal(0.1f, WorldEnvironmentMath.ResolveAmbientReplayDelaySec(0, 0, 0.5f));
        Assert.Equal((90f, 12f), WorldEnvironmentMath.ComputeSortedSpriteAnchorAndOffsetY(100, 2, 10));
    }
}
