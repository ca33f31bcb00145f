/*
 * Describes one player as shown on a map: identity, tile position, direction, looks, equipment,
 * mount, pet and a movement speed factor that defaults to 1.0. Only Title and ModelView have
 * explicit JSON keys; the rest follow the serializer's naming policy.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class MapPlayerDto
{
    public long PlayerId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string WeaponModel { get; set; } = string.Empty;
    [JsonPropertyName("title")]
    public string? Title { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public bool Flying { get; set; }
    public int Dir { get; set; }
    /// <summary>
    /// Slot values stay as raw JsonElement, and the two string fields ending in Json default to an
    /// empty JSON object literal, so their contents are not typed by this class.
    /// </summary>
    public Dictionary<int, JsonElement> EquipmentSlots { get; set; } = new();
    public float MoveSpeedMultiplier { get; set; } = 1.0f;
    public int? ClassicRideShapeId { get; set; }
    public int? ClassicRideOrnamentId { get; set; }
    public bool HasXiangruiEquipped { get; set; }
    public string ClassicRideDyeJson { get; set; } = "{}";
    public int CutePetShapeId { get; set; }
    public bool CutePetVisible { get; set; }
    public string CutePetName { get; set; } = string.Empty;
    [JsonPropertyName("model_view")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ModelEntityViewDto? ModelView { get; set; }
    public string OfficialWardrobeJson { get; set; } = "{}";
}
