/*
 * Pins the account helpers that keep formations, skill unlocks and feature flags as JSON strings.
 * Each call takes stored JSON and returns a result or a rewritten string, so the tests feed one
 * call's output into the next.
 */
using Xunit;

namespace Lordemex.SharedLogic.Tests.B;

public class AccountHelperTests
{
    [Fact]
    public void Formation_book_learns_then_upgrades_and_rejects_unknown_names_and_full_level()
    {
        // Learning from DefaultJson keeps the existing "普通" entry at 0 and adds the new formation
        // at level 0, which is why IsNewLearn is set.
        var learn = AccountFormationHelper.LearnOrUpgrade(AccountFormationHelper.DefaultJson, "天覆阵");
        Assert.True(learn.Changed && learn.IsNewLearn);
        Assert.Equal("{\"普通\":0,\"天覆阵\":0}", learn.Json);

        // With step: 3 the level rises from 0 to 3 in one call, working on the JSON written by the
        // learn above.
        var up = AccountFormationHelper.LearnOrUpgrade(learn.Json, "天覆阵", step: 3);
        Assert.Equal((0, 3), (up.OldLevel, up.NewLevel));

        // An unknown formation name leaves the JSON unchanged and puts the name into the error
        // text.
        var bad = AccountFormationHelper.LearnOrUpgrade(up.Json, "乱七八糟阵");
        Assert.False(bad.Changed);
        Assert.Equal("无效的阵法名称：乱七八糟阵", bad.Error);

        // A stored level of 25 comes back as NewLevel 20, so the reported level is clamped even
        // though nothing changes.
        var full = AccountFormationHelper.LearnOrUpgrade("{\"天覆阵\":25}", "天覆阵");
        Assert.False(full.Changed);
        Assert.Equal(20, full.NewLevel);
        Assert.NotNull(full.Error);
    }

    [Fact]
    public void Effective_formation_needs_five_players_and_a_learned_formation()
    {
        const string json = "{\"天覆阵\":12,\"坏\":3}";
        // Four players fall back to ("普通", 0). Five players with a learned formation get its
        // stored level, 12. Five players with an unlearned formation fall back again.
        Assert.Equal(("普通", 0), AccountFormationHelper.ResolveEffectiveBattleFormation("天覆阵", json, 4));
        Assert.Equal(("天覆阵", 12), AccountFormationHelper.ResolveEffectiveBattleFormation("天覆阵", json, 5));
        Assert.Equal(("普通", 0), AccountFormationHelper.ResolveEffectiveBattleFormation("地载阵", json, 5));
        Assert.Equal(1.1, AccountFormationHelper.ApplyScale(1.2, 0));
        Assert.Equal(0.74, AccountFormationHelper.ApplyScale(0.8, 20));
    }

    [Fact]
    public void Skill_unlocks_map_aliases_filter_categories_and_tolerate_bad_json()
    {
        // The array mixes an alias, a life skill, another alias, a number and an unknown name.
        // Only "MagicDefense" becomes a cultivation ("AntiMagic"), and "炼金技巧" becomes the life
        // skill "炼金术".
        const string json = "[\"MagicDefense\",\"强身术\",\"炼金技巧\",3,\"Unknown\"]";
        Assert.Equal(new[] { "AntiMagic" }, AccountSkillUnlockHelper.ParseCultivations(json));
        Assert.Equal(new[] { "强身术", "炼金术" }, AccountSkillUnlockHelper.ParseLifeSkills(json).OrderBy(s => s, StringComparer.Ordinal));
        Assert.True(AccountSkillUnlockHelper.IsCultivationUnlocked(json, "AntiMagic"));
        Assert.False(AccountSkillUnlockHelper.IsLifeSkillUnlocked(json, "Unknown"));

        // The written array has "Attack" ahead of the existing "强身术", and unparsable input yields
        // an empty set instead of throwing.
        var set = AccountSkillUnlockHelper.SetUnlocked("[\"强身术\"]", "Attack", true);
        Assert.Equal("[\"Attack\",\"强身术\"]", set);
        Assert.Empty(AccountSkillUnlockHelper.Parse("[bad"));
    }

    [Fact]
    public void Feature_permissions_keep_the_six_keys_and_drop_unknown_or_non_bool_values()
    {
        // Parse fills all six known keys. The non-bool 1 reads as false and the unknown "other"
        // key is dropped.
        var map = AccountFeaturePermissionKeys.Parse("{\"pet_jinyi\":true,\"skill_skin\":1,\"other\":true}");
        Assert.Equal(6, map.Count);
        Assert.True(map["pet_jinyi"]);
        Assert.False(map["skill_skin"]);
        Assert.False(map.ContainsKey("other"));

        // Input that is not JSON is treated as all off, so only the key just set comes back
        // enabled.
        var json = AccountFeaturePermissionKeys.Set("not json", "skill_skin", true);
        Assert.True(AccountFeaturePermissionKeys.IsEnabled(json, "skill_skin"));
        Assert.False(AccountFeaturePermissionKeys.IsEnabled(json, "pet_jinyi"));
        // SetAll writes the six keys in a fixed order, which this exact-string check depends on.
        Assert.Equal("{\"jinyi_xiangrui\":true,\"mount_ornament\":true,\"pet_jinyi\":true,\"child_jinyi\":true,\"chat_bubble_skin\":true,\"skill_skin\":true}",
            AccountFeaturePermissionKeys.SetAll(true));
    }
}
