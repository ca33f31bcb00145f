/*
 * Checks the optional battle_rewards section of a content payload and reports problems as
 * ValidationIssue entries, while ContentBattleRewardDefinition and ContentEnemyReward give the
 * typed shape that the same JSON binds to. Validate first checks the section's outer shape and
 * stops at the first failure there. It then checks each enemy entry and its drops. Finally it
 * makes sure every source enemy named by the roster, or by an explicit id list, has a reward
 * entry.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

public sealed class ContentBattleRewardDefinition
{
    [JsonPropertyName("enemies")] public Dictionary<string, ContentEnemyReward> Enemies { get; set; } = new();
    [JsonPropertyName("bonus_exp_per_level")] public int BonusExpPerLevel { get; set; }
    [JsonPropertyName("bonus_exp_offset")] public int BonusExpOffset { get; set; }
    [JsonPropertyName("bonus_silver_per_level")] public int BonusSilverPerLevel { get; set; }

    /// <summary>
    /// Returns an empty list when battle_rewards is absent. Every issue is filed under
    /// /payload/battle_rewards, so the messages, not the paths, tell failures apart.
    /// </summary>
    public static List<ValidationIssue> Validate(JsonElement payload)
    {
        var issues = new List<ValidationIssue>();
        if (!payload.TryGetProperty("battle_rewards", out var rewards))
        {
            return issues;
        }
        // Only bonus_exp_per_level must be non-negative; the offset and the silver bonus may be
        // any Int32. Any unknown key fails the whole section.
        if (rewards.ValueKind != JsonValueKind.Object || rewards.EnumerateObject().Any(field => field.Name is not ("enemies" or "bonus_exp_per_level" or "bonus_exp_offset" or "bonus_silver_per_level")) || !rewards.TryGetProperty("enemies", out var enemies) || enemies.ValueKind != JsonValueKind.Object ||
            !Int(rewards, "bonus_exp_per_level", true) || !Int(rewards, "bonus_exp_offset", false) || !Int(rewards, "bonus_silver_per_level", false))
        {
            Add("须声明enemies和整数bonus_exp_per_level/bonus_exp_offset/bonus_silver_per_level");
            return issues;
        }
        foreach (var enemy in enemies.EnumerateObject())
        {
            // Enemy keys must be decimal source enemy ids greater than zero. A bad entry adds one
            // issue and skips its drops, while the other enemies are still checked.
            if (!int.TryParse(enemy.Name, out var sourceId) || sourceId <= 0 ||
                enemy.Value.ValueKind != JsonValueKind.Object || enemy.Value.EnumerateObject().Any(field => field.Name is not ("exp" or "silver" or "drops")) ||
                !Int(enemy.Value, "exp", true) || !Int(enemy.Value, "silver", true) ||
                !enemy.Value.TryGetProperty("drops", out var drops) || drops.ValueKind != JsonValueKind.Array)
            {
                Add("敌人奖励须声明非负exp/silver及drops数组");
                continue;
            }
            foreach (var drop in drops.EnumerateArray())
            {
                // Int with nonnegative set, plus the != 0 test, makes item_id and denominator
                // strictly positive. Each bad drop adds its own issue.
                if (drop.ValueKind != JsonValueKind.Object || drop.EnumerateObject().Any(field => field.Name is not ("item_id" or "denominator")) ||
                    !Int(drop, "item_id", true) || drop.GetProperty("item_id").GetInt32() == 0 ||
                    !Int(drop, "denominator", true) || drop.GetProperty("denominator").GetInt32() == 0)
                    Add("掉落须声明正整数item_id与denominator");
            }
        }
        // When the roster has variants, required ids are every source_enemy_id found across its
        // variants, slots and pools. Otherwise they come from battle_source_enemy_ids, and if that
        // is absent there are none.
        var required = payload.TryGetProperty("battle_roster", out var roster) && roster.TryGetProperty("variants", out var variants) ? variants.EnumerateArray()
            .SelectMany(variant => variant.GetProperty("slots").EnumerateArray()).SelectMany(pool => pool.EnumerateArray()).Select(member => member.GetProperty("source_enemy_id").GetInt32().ToString())
            : payload.TryGetProperty("battle_source_enemy_ids", out var explicitIds) && explicitIds.ValueKind == JsonValueKind.Array ? explicitIds.EnumerateArray().Select(id => id.GetInt32().ToString()) : Enumerable.Empty<string>();
        // Ids are matched as int.ToString text, so source id 7 needs the key "7". Distinct keeps a
        // repeated id to a single issue.
        foreach (var id in required.Distinct())
            if (!enemies.TryGetProperty(id, out _))
                Add("缺少源敌人奖励: " + id);
        return issues;
        void Add(string message) => issues.Add(new ValidationIssue { Path = "/payload/battle_rewards", Message = message });
    }

    /// <summary>
    /// True only when the key holds a JSON number that fits Int32 (2.5 or 3000000000 fail) and, if
    /// nonnegative is set, is at least zero.
    /// </summary>
    internal static bool Int(JsonElement value, string key, bool nonnegative) =>
        value.TryGetProperty(key, out var item) && item.ValueKind == JsonValueKind.Number && item.TryGetInt32(out var number) && (!nonnegative || number >= 0);
}

/// <summary>
/// Exp and Silver are long here, although validation limits them to non-negative Int32 values.
/// </summary>
public sealed record ContentEnemyReward(
    [property: JsonPropertyName("exp")] long Exp,
    [property: JsonPropertyName("silver")] long Silver,
    [property: JsonPropertyName("drops")] List<ContentBattleDrop> Drops);
