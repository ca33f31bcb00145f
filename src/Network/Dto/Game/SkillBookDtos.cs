/*
 * Request bodies for three pet operations. Each names a pet by PetId and a position by a page and
 * slot pair, serialized under its own snake_case keys.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// Unlike the DTOs in the other files, these classes are not sealed.
    /// </summary>
    public class UseSkillBookRequestDto
    {
        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        [JsonPropertyName("book_page")]
        public int BookPage { get; set; }

        [JsonPropertyName("book_slot")]
        public int BookSlot { get; set; }

        [JsonPropertyName("designated_replace")]
        public string DesignatedReplace { get; set; }
    }

    public class UnlockSlotRequestDto
    {
        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        [JsonPropertyName("soul_page")]
        public int SoulPage { get; set; }

        [JsonPropertyName("soul_slot")]
        public int SoulSlot { get; set; }
    }

    public class GoldWaterRequestDto
    {
        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        [JsonPropertyName("water_page")]
        public int WaterPage { get; set; }

        [JsonPropertyName("water_slot")]
        public int WaterSlot { get; set; }
    }
}
