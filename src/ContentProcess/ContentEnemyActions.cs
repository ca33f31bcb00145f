/*
 * Validates the optional battle_enemy_actions table, which maps source enemy IDs to weighted skill
 * actions. It then checks that every enemy the encounter can field has an entry in that table. The
 * enemy list comes from battle_roster when it has variants, and otherwise from
 * battle_source_enemy_ids.
 */
using System.Text.Json.Serialization;
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;
/// <summary>
/// Typed shape of one action, using the snake_case JSON names. skill_id is kept as a string even
/// though validation requires it to hold a positive integer.
/// </summary>
public sealed record ContentEnemyAction([property: JsonPropertyName("skill_id")] string SkillId, [property: JsonPropertyName("weight")] int Weight, [property: JsonPropertyName("target")] string Target);

public static class ContentEnemyActions
{
    public static List<ValidationIssue> Validate(JsonElement payload)
    {
        var issues = new List<ValidationIssue>();
        // Every message uses the fixed path /payload/battle_enemy_actions.
        void add(string message) => issues.Add(new ValidationIssue { Path = "/payload/battle_enemy_actions", Message = message });
        if (!payload.TryGetProperty("battle_enemy_actions", out var table)) return issues;
        // A non-object table returns at once, which also skips the coverage check below.
        if (table.ValueKind != JsonValueKind.Object) { add("须为源敌人ID到动作数组的对象"); return issues; }
        foreach (var enemy in table.EnumerateObject())
        {
            // Object keys must parse as positive integers, so "12" passes while "0" and "abc"
            // fail. A bad key skips checking its actions.
            if (!int.TryParse(enemy.Name, out var enemyId) || enemyId <= 0 || enemy.Value.ValueKind != JsonValueKind.Array) { add("须使用正整数敌人ID及动作数组"); continue; }
            // Each action needs exactly skill_id as a positive-integer string such as "7", a
            // positive Int32 weight, and one of the four target words.
            foreach (var entry in enemy.Value.EnumerateArray())
                if (entry.ValueKind != JsonValueKind.Object || entry.EnumerateObject().Any(field => field.Name is not ("skill_id" or "weight" or "target")) || !entry.TryGetProperty("skill_id", out var skill) || skill.ValueKind != JsonValueKind.String || !int.TryParse(skill.GetString(), out var skillId) || skillId <= 0 || !entry.TryGetProperty("weight", out var weight) || weight.ValueKind != JsonValueKind.Number || !weight.TryGetInt32(out var weightValue) || weightValue <= 0 || !entry.TryGetProperty("target", out var target) || target.ValueKind != JsonValueKind.String || target.GetString() is not ("enemy" or "ally" or "dead_ally" or "self")) add("动作须声明项目正式正整数skill_id、正weight及enemy/ally/dead_ally/self目标");
        }
        // Enemy IDs are turned into decimal strings so they can be looked up as object keys, for
        // example 12 becomes "12".
        var enemies = payload.TryGetProperty("battle_roster", out var roster) && roster.TryGetProperty("variants", out var variants) ? variants.EnumerateArray().SelectMany(variant => variant.GetProperty("slots").EnumerateArray()).SelectMany(pool => pool.EnumerateArray()).Select(member => member.GetProperty("source_enemy_id").GetInt32().ToString()) : payload.TryGetProperty("battle_source_enemy_ids", out var ids) && ids.ValueKind == JsonValueKind.Array ? ids.EnumerateArray().Select(id => id.GetInt32().ToString()) : Enumerable.Empty<string>();
        // Distinct makes an enemy that appears in several slots or variants report at most one
        // missing-table issue.
        foreach (var enemyId in enemies.Distinct()) if (!table.TryGetProperty(enemyId, out _)) add($"缺少源敌人动作表: {enemyId}");
        return issues;
    }
}
