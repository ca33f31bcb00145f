/*
 * Tests how the wardrobe JSON stores official cosmetic selections. Each selection type parses its
 * own value text, writes itself into the shared wardrobe JSON object, and reads itself back out,
 * and must leave the other slots in that object unchanged. Bubble frames are checked against a
 * static catalog filled by Register, so frames registered here stay visible to later parses in the
 * same process.
 */
using Lordemex.SharedLogic.Visual;
using Lordemex.SharedLogic.Wardrobe;
using Xunit;

namespace Lordemex.SharedLogic.Tests.F;

public class WardrobeTests
{
    [Fact]
    public void Skill_skins_round_trip_and_keep_the_other_slots()
    {
        // "bad" and ":3" are skipped as malformed, and the second 2610 entry overwrites the first,
        // so 2610 maps to 4.
        var skins = OfficialSkillSkinSelection.Parse("2610:2,bad,:3,2103:1,2610:4");
        Assert.Equal(new Dictionary<string, string> { ["2610"] = "4", ["2103"] = "1" }, skins);

        // Another slot holding a JSON number must survive the skill_skins write.
        var json = OfficialSkillSkinSelection.WriteIntoWardrobeJson("{\"chat_bubble\":12,\"cute_pet\":\"0\"}", skins);
        // The formatted text lists 2103 before 2610 even though 2610 was parsed first.
        Assert.Equal("2103:1,2610:4", OfficialSkillSkinSelection.FormatValue(OfficialSkillSkinSelection.ParseFromWardrobeJson(json)));
        Assert.Contains("\"chat_bubble\":12", json);
        // Stripping the skill skins gives back exactly the input text, including the numeric
        // chat_bubble.
        Assert.Equal("{\"chat_bubble\":12,\"cute_pet\":\"0\"}", OfficialSkillSkinSelection.StripFromWardrobeJson(json));
    }

    [Fact]
    public void Bubble_frame_accepts_only_registered_frames_and_drops_hue_where_colour_is_not_allowed()
    {
        OfficialBubbleFrameCatalog.Register(9101, allowColor: true);
        OfficialBubbleFrameCatalog.Register(9102, allowColor: false);

        Assert.True(OfficialBubbleFrameSelection.TryParseValue("9101:-30", out var coloured));
        // A hue of -30 wraps to 330.
        Assert.Equal(330, coloured.HueDegrees);
        Assert.True(OfficialBubbleFrameSelection.TryParseValue("9102:120", out var plain));
        // Frame 9102 was registered without colour, so the hue of 120 is dropped to 0.
        Assert.Equal(0, plain.HueDegrees);
        Assert.False(OfficialBubbleFrameSelection.TryParseValue("9199", out _));
        // 9199 fails because it was never registered; 0 is rejected as an id.
        Assert.False(OfficialBubbleFrameSelection.TryParseValue("0", out _));

        var json = OfficialBubbleFrameSelection.WriteIntoWardrobeJson("{\"skill_skins\":\"2103:1\"}", 9101, 400);
        // The hue of 400 is stored as 40, one full turn less.
        Assert.Equal(new OfficialBubbleFrameSelection.Choice(9101, 40), OfficialBubbleFrameSelection.ParseFromWardrobeJson(json));
        // The earlier skill_skins slot must survive the bubble frame write.
        Assert.Equal("2103:1", OfficialSkillSkinSelection.FormatValue(OfficialSkillSkinSelection.ParseFromWardrobeJson(json)));
    }

    [Fact]
    public void Cute_pet_reads_bare_ids_and_objects_and_clamps_its_state()
    {
        Assert.True(OfficialCutePetSelection.TryParseValue("301", out var bare));
        Assert.Equal(301, bare.ShapeId);
        Assert.False(OfficialCutePetSelection.TryParseValue("0", out _));
        // A truncated object fails the parse instead of throwing.
        Assert.False(OfficialCutePetSelection.TryParseValue("{\"shape_id\":", out _));

        var json = OfficialCutePetSelection.WriteIntoWardrobeJson("{}", new OfficialCutePetSelection.State(302, " 小白 ", true, 0, 150));
        var back = OfficialCutePetSelection.ParseFromWardrobeJson(json);
        // The name is trimmed, the fourth value is raised from 0 to 1, and the fifth is lowered
        // from 150 to 100.
        Assert.Equal(new OfficialCutePetSelection.State(302, "小白", true, 1, 100), back);
    }
}
