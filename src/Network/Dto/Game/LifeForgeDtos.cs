/*
 * Life-forge snapshot plus the sync and learn-skill exchanges that carry it. LifeForgeDto holds
 * per-skill levels, proficiency, caps and next costs as string-keyed dictionaries, alongside
 * contribution and unlocked skills. A learn response returns the new level and the silver and
 * contribution spent, together with a fresh snapshot, wallet and character list.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class LifeForgeDto
    {
        [JsonPropertyName("contribution")]
        public int Contribution { get; set; }

        /// <summary>
        /// Every collection in this snapshot starts empty, so a newly built one has no null maps,
        /// though JSON carrying an explicit null can still set one to null.
        /// </summary>
        [JsonPropertyName("skill_levels")]
        public Dictionary<string, int> SkillLevels { get; set; } = new();

        [JsonPropertyName("proficiency")]
        public Dictionary<string, int> Proficiency { get; set; } = new();

        [JsonPropertyName("proficiency_cap")]
        public Dictionary<string, int> ProficiencyCap { get; set; } = new();

        [JsonPropertyName("max_levels")]
        public Dictionary<string, int> MaxLevels { get; set; } = new();

        [JsonPropertyName("next_cost_silver")]
        public Dictionary<string, int> NextCostSilver { get; set; } = new();

        [JsonPropertyName("next_cost_contribution")]
        public Dictionary<string, int> NextCostContribution { get; set; } = new();

        [JsonPropertyName("unlocked_skills")]
        public List<string> UnlockedSkills { get; set; } = new();

        // 快照版本。
        [JsonPropertyName("snapshot_version")]
        public long SnapshotVersion { get; set; }
    }

    /// <summary>
    /// Has no properties, so it serializes as an empty JSON object.
    /// </summary>
    public sealed class LifeForgeSyncRequestDto { }

    public sealed class LearnLifeSkillRequestDto
    {
        [JsonPropertyName("skill")]
        public string Skill { get; set; } = "";

        /// <summary>
        /// Nullable, so leaving it unset sends null instead of level 0.
        /// </summary>
        [JsonPropertyName("expected_current_level")]
        public int? ExpectedCurrentLevel { get; set; }
    }

    public sealed class LearnLifeSkillResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        [JsonPropertyName("reason")]
        public string Reason { get; set; }

        [JsonPropertyName("new_level")]
        public int NewLevel { get; set; }

        [JsonPropertyName("cost_silver")]
        public int CostSilver { get; set; }

        [JsonPropertyName("cost_contribution")]
        public int CostContribution { get; set; }

        /// <summary>
        /// Snapshot, wallet and characters are null unless the sender fills them.
        /// </summary>
        [JsonPropertyName("life_forge")]
        public LifeForgeDto LifeForge { get; set; }

        [JsonPropertyName("wallet")]
        public WalletDto Wallet { get; set; }

        [JsonPropertyName("characters")]
        public List<CharacterDto> Characters { get; set; }
    }
}
