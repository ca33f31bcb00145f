/*
 * Defines the JSON request body a client sends to change a character's cultivation state. A
 * top-level request names the character and an op string and carries several optional nested
 * payloads. The ShenQi payload nests zones, each holding slot entries. None of these properties
 * use WhenWritingNull, so unset nullable fields are written as JSON null rather than omitted.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 神器栏位修改请求。
/// </summary>
public sealed class ShenQiSlotOpDto
{
    /// <summary>
    /// Slot position within its zone; it has no initializer, so a missing key yields 0.
    /// </summary>
    [JsonPropertyName("slot_index")]
    public int SlotIndex { get; set; }

    [JsonPropertyName("wuxing")]
    public string Wuxing { get; set; } = string.Empty;

    [JsonPropertyName("lingxi_level")]
    public int LingXiLevel { get; set; }

    /// <summary>
    /// Trait and ExplicitAttr are nullable, so an unset value is sent as null rather than an empty
    /// string.
    /// </summary>
    [JsonPropertyName("trait")]
    public string? Trait { get; set; }

    [JsonPropertyName("explicit_attr")]
    public string? ExplicitAttr { get; set; }

    /// <summary>
    /// Defaults to true, so a slot whose JSON lacks is_unlocked deserializes as unlocked; only an
    /// explicit false marks it locked.
    /// </summary>
    [JsonPropertyName("is_unlocked")]
    public bool IsUnlocked { get; set; } = true;
}

/// <summary>
/// 神器区域。
/// </summary>
public sealed class ShenQiZoneOpDto
{
    [JsonPropertyName("zone_index")]
    public int ZoneIndex { get; set; }

    /// <summary>
    /// Slots has no initializer, so a missing key leaves null rather than an empty list, and
    /// readers have to handle both.
    /// </summary>
    [JsonPropertyName("slots")]
    public List<ShenQiSlotOpDto>? Slots { get; set; }
}

/// <summary>
/// 神器系统整体修改请求。
/// </summary>
public sealed class ShenQiOpDto
{
    [JsonPropertyName("stream_id")]
    public int StreamId { get; set; }

    [JsonPropertyName("aura")]
    public int Aura { get; set; }

    [JsonPropertyName("is_switch_on")]
    public bool IsSwitchOn { get; set; }

    /// <summary>
    /// Zones is null, not empty, when absent, for the same reason as Slots.
    /// </summary>
    [JsonPropertyName("zones")]
    public List<ShenQiZoneOpDto>? Zones { get; set; }
}

/// <summary>
/// 变身卡操作请求。
/// </summary>
public sealed class TransformCardOpDto
{
    [JsonPropertyName("tier")]
    public string? Tier { get; set; }

    /// <summary>
    /// Mode defaults to classic, while Tier stays null unless sent.
    /// </summary>
    [JsonPropertyName("mode")]
    public string Mode { get; set; } = "classic";

    [JsonPropertyName("card_name")]
    public string CardName { get; set; } = string.Empty;

    [JsonPropertyName("use_qishierbian_max")]
    public bool UseQiShiErBianMax { get; set; }

    [JsonPropertyName("target_attr")]
    public string? TargetAttr { get; set; }

    /// <summary>
    /// ExpiresAtUtc and DurationMinutes are independent nullables, so a request may carry either,
    /// both or neither; System.Text.Json writes the DateTime as an ISO 8601 string.
    /// </summary>
    [JsonPropertyName("expires_at_utc")]
    public DateTime? ExpiresAtUtc { get; set; }

    [JsonPropertyName("duration_minutes")]
    public int? DurationMinutes { get; set; }
}

/// <summary>
/// 客户端发给后端的人物养成操作请求。
/// </summary>
public sealed class CharacterCultivationOpRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    /// <summary>
    /// Op defaults to an empty string, and the payload fields below it are all optional.
    /// </summary>
    [JsonPropertyName("op")]
    public string Op { get; set; } = string.Empty;

    [JsonPropertyName("potential_fruits")]
    public PotentialFruitsOpDto? PotentialFruits { get; set; }

    [JsonPropertyName("ji_yuan")]
    public JiYuanOpDto? JiYuan { get; set; }

    [JsonPropertyName("shen_qi")]
    public ShenQiOpDto? ShenQi { get; set; }

    /// <summary>
    /// AuraDelta and SwitchOn are top-level fields, separate from ShenQiOpDto.Aura and IsSwitchOn;
    /// being non-nullable, they are always sent, as 0 or false when unset.
    /// </summary>
    [JsonPropertyName("aura_delta")]
    public int AuraDelta { get; set; }

    [JsonPropertyName("switch_on")]
    public bool SwitchOn { get; set; }

    /// <summary>
    /// The MingHun index and target level default to 0 and are serialized even when unused.
    /// </summary>
    [JsonPropertyName("ming_hun_attr_idx")]
    public int MingHunAttrIdx { get; set; }

    [JsonPropertyName("ming_hun_target_level")]
    public int MingHunTargetLevel { get; set; }

    [JsonPropertyName("transform_card")]
    public TransformCardOpDto? TransformCard { get; set; }
}
