/*
 * Reply to a login, mapped field by field to snake_case JSON keys. Besides the success flag,
 * account id, session token and role flags, it can bundle party layout, inventory, storage,
 * wallet, pets, skills, quests, fatigue, settings, query limits, world pose and characters. Most
 * of these are nullable, so they may be omitted from the payload.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Auth
{
    using Game; 
    using Save; 

    [Serializable]
    public class LoginResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        [JsonPropertyName("account_id")]
        public long AccountId { get; set; }

        /// <summary>
        /// Defaults to an empty string when session_token is absent from the JSON.
        /// </summary>
        [JsonPropertyName("session_token")]
        public string SessionToken { get; set; } = "";

        [JsonPropertyName("is_first_login")]
        public bool IsFirstLogin { get; set; }

        [JsonPropertyName("is_admin")]
        public bool IsAdmin { get; set; }

        [JsonPropertyName("party_layout")]
        public PartyLayoutDto? PartyLayout { get; set; }

        [JsonPropertyName("inventory")]
        public InventoryDto? Inventory { get; set; }

        [JsonPropertyName("storage")]
        public StorageDto? Storage { get; set; }

        [JsonPropertyName("wallet")]
        public WalletDto? Wallet { get; set; }

        [JsonPropertyName("pets")]
        public List<PetDto>? Pets { get; set; }

        [JsonPropertyName("equip_resources")]
        public List<EquipResourceDto>? EquipResources { get; set; }

        [JsonPropertyName("life_skills")]
        public List<LifeSkillDto>? LifeSkills { get; set; }

        [JsonPropertyName("quest_progress")]
        public List<QuestProgressDto>? QuestProgress { get; set; }

        [JsonPropertyName("fatigue")]
        public FatigueDto? Fatigue { get; set; }

        /// <summary>
        /// These string defaults apply only when the JSON omits the key. An explicit null in the
        /// payload still overwrites them.
        /// </summary>
        [JsonPropertyName("party_formation")]
        public string PartyFormation { get; set; } = "普通";

        [JsonPropertyName("hud_skin")]
        public string HudSkin { get; set; } = "现有";

        /// <summary>
        /// Defaults to true when follow_teammates is absent.
        /// </summary>
        [JsonPropertyName("follow_teammates")]
        public bool FollowTeammates { get; set; } = true;

        [JsonPropertyName("runtime_query_limits")]
        public RuntimeQueryLimitsDto? RuntimeQueryLimits { get; set; }

        [JsonPropertyName("world_pose")]
        public WorldPoseDto? WorldPose { get; set; }

        /// <summary>
        /// The only list initialised to empty, so it needs no null check when the key is absent.
        /// The other lists stay null in that case.
        /// </summary>
        [JsonPropertyName("characters")]
        public List<CharacterDto> Characters { get; set; } = new();
    }
}
