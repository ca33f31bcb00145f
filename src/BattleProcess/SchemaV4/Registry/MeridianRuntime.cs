/*
 * Parses a character's meridian JSON into a private state object, then copies its stream, meridian
 * levels and skill level bonuses onto a battle unit entry by entry.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Entities;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Registry
{
    /// <summary>
    /// Puts a character's meridian state into the battle unit. The JSON uses the unit's own keys:
    /// {"meridian_stream": "...", "meridians": {"奇经_…": 1}, "meridian_skill_level_bonus": {"技能": 1}}.
    /// Empty or malformed JSON leaves the unit unchanged.
    /// </summary>
    public static class MeridianRuntime
    {
        private sealed class MeridianState
        {
            [JsonPropertyName("meridian_stream")] public string? Stream { get; set; }
            [JsonPropertyName("meridians")] public Dictionary<string, int>? Meridians { get; set; }
            [JsonPropertyName("meridian_skill_level_bonus")] public Dictionary<string, int>? SkillLevelBonus { get; set; }
        }

        public static void ApplyTo(BattleUnit unit, string? meridianJson)
        {
            // A null unit or blank text returns before parsing, so nothing is logged for either.
            if (unit == null || string.IsNullOrWhiteSpace(meridianJson)) return;
            MeridianState? state;
            try { state = JsonSerializer.Deserialize<MeridianState>(meridianJson); }
            catch (JsonException ex)
            {
                // Only JsonException is caught: the warning names the unit, and the unit keeps all
                // its current values.
                Diagnostics.BattleLog.Warn($"[MeridianRuntime] {unit.Name} 经脉 JSON 无法解析 · 跳: {ex.Message}");
                return;
            }
            // Deserialize gives null for the JSON literal null, which is ignored like blank input.
            if (state == null) return;
            // An empty or missing stream keeps the unit's current stream rather than clearing it.
            if (!string.IsNullOrEmpty(state.Stream)) unit.MeridianStream = state.Stream;
            // Both maps merge by key. A key in the JSON overwrites the unit's value, and keys
            // absent from the JSON keep theirs. For example, {"meridians":{"a":2}} on a unit
            // holding a=1 and b=3 leaves a=2 and b=3.
            if (state.Meridians != null)
                foreach (var kv in state.Meridians) unit.Meridians[kv.Key] = kv.Value;
            if (state.SkillLevelBonus != null)
                foreach (var kv in state.SkillLevelBonus) unit.MeridianSkillLevelBonus[kv.Key] = kv.Value;
        }
    }
}
