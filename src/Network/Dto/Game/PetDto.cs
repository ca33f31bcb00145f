/*
 * Request and state payloads for pet actions and pet storage, serialized with System.Text.Json
 * under the snake_case names set by each JsonPropertyName. The classes hold data only, with no
 * checks, so any range or ownership rule on ids, pages or counts must be enforced by whoever
 * handles them.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public class PetAdvanceProgressRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        /// <summary>
        /// Delta is a signed int, so the type allows negative values, and nothing here bounds it.
        /// </summary>
        [JsonPropertyName("delta")]
        public int Delta { get; set; }

        [JsonPropertyName("target_account_id")]
        public long TargetAccountId { get; set; }
    }

    public class PetRenameRequestDto
    {
        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        [JsonPropertyName("new_name")]
        public string NewName { get; set; } = "";
    }

    public class SetPetAppearanceRequestDto
    {
        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        /// <summary>
        /// Nullable, so a missing or null key stays null and can be told apart from 0. With no
        /// JsonIgnore, a null value is still written out as an explicit null.
        /// </summary>
        [JsonPropertyName("mengying_theme_id")]
        public int? MengyingThemeId { get; set; }

        [JsonPropertyName("child_jinyi_shape_id")]
        public int? ChildJinyiShapeId { get; set; }
    }

    /// <summary>
    /// Has no members and serializes as an empty JSON object.
    /// </summary>
    public sealed class PetStorageQueryRequestDto
    {
    }

    public sealed class PetStorageStateDto
    {
        [JsonPropertyName("owned_page_count")]
        public int OwnedPageCount { get; set; }

        [JsonPropertyName("stored_count")]
        public int StoredCount { get; set; }

        /// <summary>
        /// System.Text.Json writes integer dictionary keys as JSON property-name strings and parses
        /// them back into ints. For example, page 0 holding pets 5 and 9 becomes {"0":[5,9]}.
        /// </summary>
        [JsonPropertyName("storage_pages")]
        public Dictionary<int, List<long>> StoragePages { get; set; } = new();

        [JsonPropertyName("carried_by_character")]
        public Dictionary<long, List<long>> CarriedByCharacter { get; set; } = new();

        /// <summary>
        /// The value is a nullable long, so a character key can map to null. That is a different
        /// case from the key being absent.
        /// </summary>
        [JsonPropertyName("active_by_character")]
        public Dictionary<long, long?> ActiveByCharacter { get; set; } = new();
    }

    // ============ Pet Storage (萌兽仓库) DTOs ============
    public sealed class PetStoreRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        /// <summary>
        /// Defaults to 0 when the key is absent.
        /// </summary>
        [JsonPropertyName("page_index")]
        public int PageIndex { get; set; }
    }

    public sealed class PetWithdrawRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        [JsonPropertyName("page_index")]
        public int PageIndex { get; set; }
    }

    public sealed class PetSwitchActiveRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        /// <summary>
        /// Unlike the other requests, PetId is nullable here, so the payload can carry null in
        /// place of an id.
        /// </summary>
        [JsonPropertyName("pet_id")]
        public long? PetId { get; set; }
    }

    public sealed class PetBuyExtraPageRequestDto
    {
        [JsonPropertyName("current_silver")]
        public long CurrentSilver { get; set; }
    }
}
