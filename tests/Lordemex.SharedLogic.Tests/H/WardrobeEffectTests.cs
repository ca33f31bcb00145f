/*
 * xUnit test for reading, writing, copying and stripping the cast and attack effect slots inside a
 * wardrobe JSON object, while other keys such as cute_pet stay untouched.
 */
using Lordemex.SharedLogic.Wardrobe;
using Xunit;

namespace Lordemex.SharedLogic.Tests.H;

public class WardrobeEffectTests
{
    [Fact]
    public void Perform_effect_slots_read_write_strip_and_carry_over_keeping_other_keys()
    {
        var json = "{\"cute_pet\":5,\"cast_effect\":\"1005:3\",\"attack_effect\":2001}";
        var state = OfficialPerformEffectSelection.ParseFromWardrobeJson(json);
        Assert.False(state.Cast.IsEquipped); // two-part value is not a valid slot
        Assert.Equal(2001, state.Attack.Sid);

        // Choice(1005, 300, 2) is written as 1005:255:2, so the 300 is capped at 255. Writing to a
        // key that is not an effect slot throws.
        var written = OfficialPerformEffectSelection.WriteSlotIntoWardrobeJson(json, OfficialPerformEffectSelection.CastJsonKey,
            new OfficialPerformEffectSelection.Choice(1005, 300, 2));
        Assert.Contains("\"cast_effect\":\"1005:255:2\"", written);
        Assert.Contains("\"cute_pet\":5", written);
        Assert.Throws<ArgumentException>(() =>
            OfficialPerformEffectSelection.WriteSlotIntoWardrobeJson(json, "cute_pet", default));

        // Only the effect slots are copied into the target, and stripping removes both of them.
        var carried = OfficialPerformEffectSelection.PreservePerformEffectsFrom("{\"hair\":\"1\"}", written);
        Assert.Equal(new OfficialPerformEffectSelection.State(new(1005, 255, 2), new(2001)),
            OfficialPerformEffectSelection.ParseFromWardrobeJson(carried));
        Assert.Equal("{\"cute_pet\":5}", OfficialPerformEffectSelection.StripFromWardrobeJson(written));
    }
}
