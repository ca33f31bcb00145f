/*
 * Defines JSON payloads for a status visual catalog request, flag records and teleport, title
 * listing and equipping, and weather sync and debug setting. Flag requests point at an item slot
 * through a nested ItemSlotRefDto, and a teleport picks one of the returned records by index. The
 * title list response and the equip push both carry the active title id, the name and a hidden
 * flag. The three weather types have no JsonPropertyName attributes, so their property names
 * serialize as written unless the serializer options apply a naming policy.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class StatusVisualCatalogRequestDto
{
    /// <summary>
    /// This has no initializer, so the hash is null when the client sends none.
    /// </summary>
    [JsonPropertyName("client_hash")]
    public string ClientHash { get; set; }
}

public sealed class SuperFlagRecordsRequestDto
{
    /// <summary>阵眼所在物品槽引用。</summary>
    [JsonPropertyName("slot")]
    public ItemSlotRefDto Slot { get; set; } = new();
}

public sealed class SuperFlagRecordsResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }
    [JsonPropertyName("reason")]
    public string Reason { get; set; }
    /// <summary>
    /// MaxRecords is sent alongside Records. Nothing in this type caps the Records list at that
    /// count.
    /// </summary>
    [JsonPropertyName("max_records")]
    public int MaxRecords { get; set; }
    [JsonPropertyName("silver_cost")]
    public long SilverCost { get; set; }
    [JsonPropertyName("vitality_cost")]
    public int VitalityCost { get; set; }
    [JsonPropertyName("records")]
    public List<SuperFlagRecordDto> Records { get; set; } = new();
}

public sealed class SuperFlagTeleportRequestDto
{
    /// <summary>
    /// This is an index into the Records list of the records response, and no range check happens
    /// in this type.
    /// </summary>
    [JsonPropertyName("record_index")]
    public int RecordIndex { get; set; }
    /// <summary>阵眼所在物品槽引用。</summary>
    [JsonPropertyName("slot")]
    public ItemSlotRefDto Slot { get; set; } = new();
}

public sealed class TitleListRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
}

public sealed class TitleListResponseDto
{
    /// <summary>
    /// This defaults to true, so a response built without setting Ok reports success unless code
    /// sets it to false.
    /// </summary>
    [JsonPropertyName("ok")]
    public bool Ok { get; set; } = true;
    [JsonPropertyName("error_message")]
    public string ErrorMessage { get; set; }
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
    [JsonPropertyName("active_title_id")]
    public string ActiveTitleId { get; set; } = string.Empty;
    [JsonPropertyName("active_title_name")]
    public string ActiveTitleName { get; set; } = string.Empty;
    [JsonPropertyName("is_hidden")]
    public bool IsHidden { get; set; }
    [JsonPropertyName("titles")]
    public List<TitleEntryDto> Titles { get; set; } = new();
}

public sealed class TitleEquipRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
    [JsonPropertyName("title_id")]
    public string TitleId { get; set; }
}

public sealed class TitleEquippedPushDto
{
    [JsonPropertyName("account_id")]
    public long AccountId { get; set; }
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
    [JsonPropertyName("active_title_id")]
    public string ActiveTitleId { get; set; } = string.Empty;
    [JsonPropertyName("active_title_name")]
    public string ActiveTitleName { get; set; } = string.Empty;
    [JsonPropertyName("is_hidden")]
    public bool IsHidden { get; set; }
}

public sealed class WeatherSyncDto
{
    public int Weather { get; set; }
}

public sealed class WeatherDebugSetRequestDto
{
    public int Weather { get; set; }
}

public sealed class WeatherDebugSetResponseDto
{
    public bool Success { get; set; }
    public string Reason { get; set; }
    public int Weather { get; set; }
}
