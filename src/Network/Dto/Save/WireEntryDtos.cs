using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

// Wire entry types that callers name but whose fields nothing in the library reads: the
// peer's fields are kept as they come (by name, unchanged) and written back on serialization.

/// <summary>
/// One bag slot ("slots" of InventoryDto, "bag_slots").
/// </summary>
public sealed class InventorySlotDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One storage slot ("slots" of StorageDto, "storage_slots").
/// </summary>
public sealed class StorageSlotDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One pet of the login reply ("pets").
/// </summary>
public sealed class PetDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One life skill of the login reply ("life_skills").
/// </summary>
public sealed class LifeSkillDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One quest progress entry of the login reply ("quest_progress").
/// </summary>
public sealed class QuestProgressDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Fatigue state of the login reply ("fatigue").
/// </summary>
public sealed class FatigueDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Character stats ("stats").
/// </summary>
public sealed class CharacterStatsDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One cultivation skill of a character ("cultivation").
/// </summary>
public sealed class CharacterSkillCultivationDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One hotbar entry of a character ("hotbar").
/// </summary>
public sealed class CharacterSkillHotbarDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}
