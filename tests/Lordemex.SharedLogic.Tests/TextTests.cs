/*
 * xUnit test for the player name length rule, which counts visible characters only.
 */
using Lordemex.SharedLogic.Text;
using Xunit;

namespace Lordemex.SharedLogic.Tests;

public class TextTests
{
    [Fact]
    public void PlayerName_colour_codes_do_not_count_and_an_empty_name_is_invalid()
    {
        // 14 visible characters once "#cFF0000" and "#r" are dropped.
        Assert.True(PlayerNameRule.IsValidLength("#cFF0000天下无双#r1234567890"));
        // One more digit gives 15 visible characters, which is too many.
        Assert.False(PlayerNameRule.IsValidLength("#cFF0000天下无双#r12345678901"));
        Assert.False(PlayerNameRule.IsValidLength(""));
        Assert.False(PlayerNameRule.IsValidLength("#r#b"));
    }
}
