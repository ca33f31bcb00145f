/*
 * Request to change a target account's skills; Op defaults to "add" and SkillName to empty, and a
 * JSON body that omits them keeps these values.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public class CharSkillRequestDto
    {
        [JsonPropertyName("target_account_id")]
        public long TargetAccountId { get; set; }

        [JsonPropertyName("op")]
        public string Op { get; set; } = "add";

        [JsonPropertyName("skill_name")]
        public string SkillName { get; set; } = "";
    }
}
