/*
 * Validates the optional battle_roster section of a content payload and returns the problems as a
 * list instead of throwing. If the roster is absent, nothing is checked. If it is present, the
 * checks go down from the roster to each variant, each slot pool and each pool member. A failure
 * at one level records a message and skips the deeper checks for that element, but its siblings
 * are still checked. Variant conditions are handed to EventPageValidation.ValidateCondition, which
 * appends to the same issues list.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

public static class ContentEncounterRoster
{
    public static List<ValidationIssue> Validate(JsonElement payload)
    {
        var issues = new List<ValidationIssue>();
        // Every message gets the fixed path /payload/battle_roster, so issues from a nested
        // variant or member do not say which index failed.
        void add(string message) => issues.Add(new ValidationIssue { Path = "/payload/battle_roster", Message = message });
        if (!payload.TryGetProperty("battle_roster", out var roster)) return issues;
        // Declaring any of these six fixed-layout keys next to battle_roster records a single
        // issue, and validation carries on.
        if (payload.TryGetProperty("encounter_pool", out _) || payload.TryGetProperty("battle_enemy_slots", out _) || payload.TryGetProperty("battle_source_enemy_ids", out _) || payload.TryGetProperty("battle_initial_flags", out _) || payload.TryGetProperty("battle_hidden_enemy_slots", out _) || payload.TryGetProperty("battle_no_action_enemy_slots", out _)) add("动态构成与固定槽位、身份及开关映射不能同时声明");
        // The roster must be an object with only the three known keys, a non-empty variants array,
        // and a formation_pool array of non-blank strings, which may itself be empty. On failure
        // this returns early because the loop below needs variants.
        if (roster.ValueKind != JsonValueKind.Object || roster.EnumerateObject().Any(field => field.Name is not ("variants" or "formation_pool" or "party_scope")) || !roster.TryGetProperty("variants", out var variants) || variants.ValueKind != JsonValueKind.Array || variants.GetArrayLength() == 0 || !roster.TryGetProperty("formation_pool", out var formation) || formation.ValueKind != JsonValueKind.Array || formation.EnumerateArray().Any(value => value.ValueKind != JsonValueKind.String || string.IsNullOrWhiteSpace(value.GetString()))) { add("须声明非空variants及formation_pool数组"); return issues; }
        // party_scope is optional, but when present only the exact string all_characters passes.
        if (roster.TryGetProperty("party_scope", out var partyScope) && (partyScope.ValueKind != JsonValueKind.String || partyScope.GetString() != "all_characters")) add("party_scope仅支持明确的all_characters，省略沿现有参战队伍");
        foreach (var variant in variants.EnumerateArray())
        {
            // A variant may only have these four keys. condition must exist and is checked below.
            // weight must be a positive Int32, so 0 or 2.5 fails. slots must hold 1 to 10 pools.
            // The optional initial_flags must be an object of non-blank names with boolean values.
            if (variant.ValueKind != JsonValueKind.Object || variant.EnumerateObject().Any(field => field.Name is not ("condition" or "weight" or "slots" or "initial_flags")) || !variant.TryGetProperty("condition", out var condition) || !variant.TryGetProperty("weight", out var weight) || weight.ValueKind != JsonValueKind.Number || !weight.TryGetInt32(out var value) || value <= 0 || !variant.TryGetProperty("slots", out var slots) || slots.ValueKind != JsonValueKind.Array || slots.GetArrayLength() < 1 || slots.GetArrayLength() > 10 || (variant.TryGetProperty("initial_flags", out var variantFlags) && (variantFlags.ValueKind != JsonValueKind.Object || variantFlags.EnumerateObject().Any(flag => string.IsNullOrWhiteSpace(flag.Name) || flag.Value.ValueKind is not (JsonValueKind.True or JsonValueKind.False))))) { add("构成须声明纯条件、正整数权重、1至10个槽池及布尔initial_flags"); continue; }
            // The raw condition JSON is deserialized into a Predicate, and a deserialization error
            // becomes an issue carrying the exception message.
            try { EventPageValidation.ValidateCondition(JsonSerializer.Deserialize<Predicate>(condition.GetRawText()), "/payload/battle_roster/variants/condition", issues); }
            catch (JsonException ex) { add(ex.Message); }
            foreach (var pool in slots.EnumerateArray())
            {
                if (pool.ValueKind != JsonValueKind.Array || pool.GetArrayLength() == 0) { add("每槽须有非空成员候选池"); continue; }
                foreach (var member in pool.EnumerateArray())
                {
                    // A member must have a positive integer source_enemy_id, a non-empty
                    // encounter_id without '/' or '\', and a slot from 1 to 10. no_action is
                    // optional but must be boolean.
                    if (member.ValueKind != JsonValueKind.Object || member.EnumerateObject().Any(field => field.Name is not ("source_enemy_id" or "encounter_id" or "slot" or "no_action" or "name" or "model_pool" or "level_percent" or "fixed_level")) || !member.TryGetProperty("source_enemy_id", out var id) || id.ValueKind != JsonValueKind.Number || !id.TryGetInt32(out var enemyId) || enemyId <= 0 || !member.TryGetProperty("encounter_id", out var encounter) || encounter.ValueKind != JsonValueKind.String || encounter.GetString() is not { Length: > 0 } encounterId || encounterId.IndexOfAny(new[] { '/', '\\' }) >= 0 || !member.TryGetProperty("slot", out var slot) || slot.ValueKind != JsonValueKind.Number || !slot.TryGetInt32(out var slotNumber) || slotNumber is < 1 or > 10 || (member.TryGetProperty("no_action", out var noAction) && noAction.ValueKind is not (JsonValueKind.True or JsonValueKind.False))) { add("成员须声明正source_enemy_id及已有encounter_id/slot"); continue; }
                    // Comparing the two TryGetProperty results fails when exactly one of name and
                    // model_pool is present. When both are present, the name must be non-blank and
                    // the model pool a non-empty array of non-blank strings.
                    if (member.TryGetProperty("name", out var name) != member.TryGetProperty("model_pool", out var models) || (name.ValueKind != JsonValueKind.Undefined && (name.ValueKind != JsonValueKind.String || string.IsNullOrWhiteSpace(name.GetString()) || models.ValueKind != JsonValueKind.Array || models.GetArrayLength() == 0 || models.EnumerateArray().Any(model => model.ValueKind != JsonValueKind.String || string.IsNullOrWhiteSpace(model.GetString()))))) { add("源外观须成对声明非空name及非空模型池"); continue; }
                    // Each scaling key, if present, must be a positive Int32 with the other key
                    // absent. A member declaring both therefore gets the same message twice, once
                    // per loop pass.
                    foreach (var scaling in new[] { "level_percent", "fixed_level" })
                        if (member.TryGetProperty(scaling, out var level) && (level.ValueKind is not JsonValueKind.Number || !level.TryGetInt32(out var levelValue) || levelValue < 1 || member.TryGetProperty(scaling == "fixed_level" ? "level_percent" : "fixed_level", out _))) add("成员等级须为正整数level_percent或fixed_level，不能同时声明");
                }
            }
        }
        return issues;
    }
}
