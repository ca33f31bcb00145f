/*
 * Messages for starting a party battle, for the reply to a map movement report, and for a push
 * about a blocked pass-ticket gate. The movement reply can carry a position correction, a platform
 * state, a map transition and a started battle together in one object. The battle payload has the
 * same shape whether it comes from an explicit start request or inside a movement reply.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class StartPartyBattleRequestDto
    {
        public int MapId { get; set; }
    }

    public sealed class MapMoveReportResponseDto
    {
        public string AuthorityError { get; set; }
        /// <summary>
        /// Nullable, so null means no correction; this keeps "not corrected" apart from a
        /// correction to map, coordinate or layer 0.
        /// </summary>
        public int? CorrectedMapId { get; set; }
        public int? CorrectedX { get; set; }
        public int? CorrectedY { get; set; }
        public int? CorrectedNavLayer { get; set; }
        public bool EncounterTriggered { get; set; }
        public MapPlatformStateDto PlatformState { get; set; }
        public MapTransitionDto Transition { get; set; }
        /// <summary>
        /// Reuses the start-battle response type, so a battle triggered by movement is read the
        /// same way as one started by request.
        /// </summary>
        public StartPartyBattleResponseDto Battle { get; set; }
    }

    public sealed class StartPartyBattleResponseDto
    {
        public bool Success { get; set; }
        public string Reason { get; set; }
        public List<PartyBattleCharDto> Players { get; set; } = new List<PartyBattleCharDto>();
        public List<PartyBattleEnemyDto> Enemies { get; set; } = new List<PartyBattleEnemyDto>();
        public List<PartyBattlePetDto> Pets { get; set; } = new List<PartyBattlePetDto>();
        /// <summary>
        /// Same element type as Pets but kept in its own list, so these pets are never mixed into
        /// the Pets list.
        /// </summary>
        public List<PartyBattlePetDto> CarriedBenchPets { get; set; } = new List<PartyBattlePetDto>();
        /// <summary>
        /// Both sides default to the same formation label, so a response that sets neither still
        /// has a non-empty value for each side.
        /// </summary>
        public string FormationSide1 { get; set; } = "普通";
        public string FormationSide2 { get; set; } = "普通";
        /// <summary>
        /// Starts empty; it holds plain strings, not structured entries.
        /// </summary>
        public List<string> SortieSkipped { get; set; } = new List<string>();
    }

    [Serializable]
    public sealed class PassTicketGateBlockedPushDto
    {
        [JsonPropertyName("gate_id")]
        public string GateId { get; set; } = string.Empty;

        [JsonPropertyName("gate_name")]
        public string GateName { get; set; } = string.Empty;

        [JsonPropertyName("npc_name")]
        public string NpcName { get; set; } = string.Empty;

        [JsonPropertyName("npc_model")]
        public string NpcModel { get; set; } = string.Empty;

        [JsonPropertyName("from_map_id")]
        public int FromMapId { get; set; }

        [JsonPropertyName("target_map_id")]
        public int TargetMapId { get; set; }

        [JsonPropertyName("lines")]
        public List<string> Lines { get; set; } = new List<string>();

        [JsonPropertyName("unlock_hint")]
        public string UnlockHint { get; set; } = string.Empty;
    }

    public sealed class PetCatalogRequestDto
    {
        [JsonPropertyName("client_hash")]
        public string ClientHash { get; set; }
    }
}
