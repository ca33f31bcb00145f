/*
 * Picks the weapon string for a hero model at a given tier, written as a base weapon ID and the
 * tier joined by a colon. The caller's current base is kept when it belongs to the hero's family;
 * otherwise the family's first ID is used.
 */
namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// 官方 SetHeroWeapon 的 GameDB HeroWeapon 映射。
/// </summary>
public static class OfficialHeroWeaponTierCatalog
{
    public static readonly IReadOnlyDictionary<string, string[]> HeroWeaponFamilies =
        new Dictionary<string, string[]>(StringComparer.Ordinal)
        {
            ["逍遥生"] = ["1", "13"],
            ["剑侠客"] = ["2", "14"],
            ["飞燕女"] = ["3", "15"],
            ["英女侠"] = ["4", "16"],
            ["巨魔王"] = ["5", "17"],
            ["虎头怪"] = ["6", "18"],
            ["狐美人"] = ["7", "19"],
            ["骨精灵"] = ["8", "20"],
            ["神天兵"] = ["9", "21"],
            ["龙太子"] = ["10", "22"],
            ["舞天姬"] = ["11", "23"],
            ["玄彩娥"] = ["12", "24"],
            ["偃无师"] = ["201", "213"],
            ["巫蛮儿"] = ["203", "215"],
            ["杀破狼"] = ["205", "217"],
            ["鬼潇潇"] = ["207", "219"],
            ["影精灵"] = ["208", "220", "axe"],
            ["羽灵神"] = ["209", "221"],
            ["桃夭夭"] = ["211", "223"],
            ["孙小圣"] = ["224"],
        };

    public static string? ResolveBaseWeaponForTier(
        string? heroModel,
        string? currentBaseWeapon,
        int weaponTier)
    {
        if (string.IsNullOrWhiteSpace(heroModel) || weaponTier <= 0)
            return null;

        var model = heroModel.Trim();
        // The suffix is three characters long, so "剑侠客_普通" becomes "剑侠客" before the lookup.
        if (model.EndsWith("_普通", StringComparison.Ordinal))
            model = model[..^3];
        if (!HeroWeaponFamilies.TryGetValue(model, out var family) || family.Length == 0)
            return null;

        // The current value is read as base:tier, and "0" counts as no weapon. For 剑侠客 at tier 5,
        // "14:2" gives "14:5", while "99:2" falls through to "2:5".
        if (!string.IsNullOrWhiteSpace(currentBaseWeapon) && currentBaseWeapon != "0")
        {
            int sep = currentBaseWeapon.IndexOf(':');
            // A colon at index 0 would leave an empty base, so that case is skipped too.
            if (sep > 0)
            {
                var current = currentBaseWeapon[..sep].Trim();
                if (Array.IndexOf(family, current) >= 0)
                    return $"{current}:{weaponTier}";
            }
        }

        return $"{family[0]}:{weaponTier}";
    }
}
