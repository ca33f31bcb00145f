using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    // C2S_MAP_MONSTER_SYNC. Response ships over msg type
    // S2C_MAP_MONSTER_SYNC carrying this same DTO.
    //
    // Server runs an AOI diff against the client-reported set:
    //   Spawned : monsters newly visible to the player
    //   Moved   : position updates for monsters the client already has
    //   Removed : ids the server no longer wants the client to track
    public sealed class MapMonsterSyncDto
    {
        /// <summary>
        /// These properties have no JsonPropertyName, so their wire names follow the serializer
        /// options in use.
        /// </summary>
        public int MapId { get; set; }
        // If true, server ignores the client's reported id list — this is
        // used on map transition where the client's set is structurally
        // invalid (different map).
        public bool Full { get; set; }
        // First response of a new session attaches the model-table
        // mappings so the client can pre-load model binaries without
        // receiving raw sceneId / modelId values.
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("model_bindings")]
        public List<ModelBindingDto> ModelBindings { get; set; }

        /// <summary>
        /// The three lists start empty rather than null, so code reading a fresh instance can loop
        /// over them with no null check.
        /// </summary>
        public List<MapMonsterDto> Spawned { get; set; } = new();
        public List<MapMonsterDto> Moved { get; set; } = new();
        public List<long> Removed { get; set; } = new();
    }

    // C2S_MINGLEI_ENCOUNTER.
    public sealed class MingleiEncounterRequestDto
    {
        /// <summary>
        /// Asks to fight the monster with this id on this map; X and Y give the position the client
        /// reports.
        /// </summary>
        public int MapId { get; set; }
        public long MonsterId { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    // Response piggybacks the standard StartPartyBattleResponseDto — once
    // the lead monster is resolved we just delegate to the regular battle
    // pipeline. Client only needs to close the sign's popup and wait for
    // the next S2C_BATTLE_START.
    public sealed class MingleiEncounterResponseDto
    {
        public bool Success { get; set; }
        public string Reason { get; set; }
        public StartPartyBattleResponseDto Battle { get; set; }
        // Display name / level of the monster the player actually fought.
        // The client uses this to pick the `有[name]?` dialog id.
        public string LeadMonsterName { get; set; }
        /// <summary>
        /// Fills in together with LeadMonsterName.
        /// </summary>
        public int LeadMonsterLevel { get; set; }
        // Encounter Id the server allocated. The client registers a pending
        // encounter against this Id so OnBattleStart can fire S2C_MINGLEI_REPLY
        // only when the matching enemy spawns.
        public string EncounterId { get; set; }
        // Which of the sampled candidates won the roll. The client uses this
        // to pick the matching `有[name]?` dialog text so the popup the
        // player saw agrees with the monster the server fights.
        public int? ChosenTier { get; set; }
    }

    // C2S_REFRESH_MINGLEI.
    public sealed class RefreshMingleiRequestDto
    {
        /// <summary>
        /// Asks the server to refresh encounter monsters on one map.
        /// </summary>
        public int MapId { get; set; }
    }

    public sealed class RefreshMingleiResponseDto
    {
        public bool Success { get; set; }
        /// <summary>
        /// Number of monsters after the refresh; Reason explains a failed result.
        /// </summary>
        public int Count { get; set; }
        public string Reason { get; set; }
    }
}
