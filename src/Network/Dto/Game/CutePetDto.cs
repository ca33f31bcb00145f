/*
 * Cute pet contracts: a catalog request by character id, its response with state, UI layout, UI
 * assets by key and catalog entries, and a request that sets visibility.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class GetCutePetCatalogRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }
    }

    public sealed class GetCutePetCatalogResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        [JsonPropertyName("reason")]
        public string? Reason { get; set; }

        [JsonPropertyName("state")]
        public CutePetStateDto? State { get; set; }

        /// <summary>
        /// Holds raw JSON as a JsonElement, so its shape is not fixed by this type; it is null when
        /// the key is absent.
        /// </summary>
        [JsonPropertyName("ui_layout")]
        public JsonElement? UiLayout { get; set; }

        /// <summary>
        /// Starts empty rather than null, as does Entries.
        /// </summary>
        [JsonPropertyName("ui_assets")]
        public Dictionary<string, CutePetUiAssetDto> UiAssets { get; set; } = new();

        [JsonPropertyName("entries")]
        public List<CutePetCatalogEntryDto> Entries { get; set; } = new();
    }

    public sealed class SetCutePetVisibleRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        /// <summary>
        /// A nullable bool, so an omitted value can be told apart from an explicit false.
        /// </summary>
        [JsonPropertyName("visible")]
        public bool? Visible { get; set; }
    }
}
