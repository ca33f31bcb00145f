/*
 * Message board request payloads; a listing request left unset serializes as category "all", sort
 * "new" and include_hidden false.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public class ListMessagesRequestDto
    {
        [JsonPropertyName("category")]
        public string Category { get; set; } = "all";

        [JsonPropertyName("sort")]
        public string Sort { get; set; } = "new";

        [JsonPropertyName("include_hidden")]
        public bool IncludeHidden { get; set; }

    }

    public class LikeMessageRequestDto
    {
        /// <summary>
        /// A like names only its message, not the character.
        /// </summary>
        [JsonPropertyName("message_id")]
        public long MessageId { get; set; }

    }
}
