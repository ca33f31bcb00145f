/*
 * Defines the JSON shapes exchanged for mount operations: one record holding a mount's full state,
 * and a set of request bodies that each carry character_id and, apart from the list request, a
 * mount_id. Every property has an explicit JsonPropertyName, so the snake_case wire names stay
 * fixed even if a C# property is renamed. Property initializers act as fallbacks: System.Text.Json
 * runs them on construction and overwrites only the properties present in the payload.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Carries one mount's state, level progress, growth, care stats, ornament, skill points and flags
/// in a single object. Several fields start at 1.0 or 100 rather than 0, so a payload that omits
/// them still deserializes to those values.
/// </summary>
public sealed class MountInfoDto
{
    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("shape_id")]
    public int ShapeId { get; set; }

    /// <summary>
    /// Falls back to a fixed non-empty label when race is absent, unlike Name, which falls back to
    /// an empty string.
    /// </summary>
    [JsonPropertyName("race")]
    public string Race { get; set; } = "公共";

    [JsonPropertyName("level")]
    public int Level { get; set; }

    [JsonPropertyName("exp")]
    public long Exp { get; set; }

    [JsonPropertyName("next_level_exp")]
    public long NextLevelExp { get; set; }

    [JsonPropertyName("initial_growth")]
    public double InitialGrowth { get; set; }

    [JsonPropertyName("post_natal_growth")]
    public double PostNatalGrowth { get; set; }

    [JsonPropertyName("total_growth")]
    public double TotalGrowth { get; set; }

    [JsonPropertyName("aura_progress")]
    public int AuraProgress { get; set; }

    [JsonPropertyName("main_attribute")]
    public string MainAttribute { get; set; } = "力量";

    /// <summary>
    /// Unlike the double coefficients below, this is a float. It defaults to 1.0 when absent, while
    /// move_speed_bonus_pct defaults to 0.
    /// </summary>
    [JsonPropertyName("move_speed_multiplier")]
    public float MoveSpeedMultiplier { get; set; } = 1.0f;

    [JsonPropertyName("move_speed_bonus_pct")]
    public int MoveSpeedBonusPct { get; set; }

    [JsonPropertyName("goodwill")]
    public int Goodwill { get; set; } = 100;

    [JsonPropertyName("satiety")]
    public int Satiety { get; set; } = 100;

    [JsonPropertyName("satiety_coef")]
    public double SatietyCoef { get; set; } = 1.0;

    [JsonPropertyName("inner_pill_total_multiplier")]
    public double InnerPillTotalMultiplier { get; set; } = 1.0;

    /// <summary>
    /// Nullable, so a missing or null ornament_item_id stays null rather than becoming 0. The other
    /// ornament fields keep their own defaults: realm 1, durability 100, an empty stat type and a
    /// stat value of 0.
    /// </summary>
    [JsonPropertyName("ornament_item_id")]
    public int? OrnamentItemId { get; set; }

    [JsonPropertyName("ornament_realm")]
    public int OrnamentRealm { get; set; } = 1;

    [JsonPropertyName("ornament_durability")]
    public int OrnamentDurability { get; set; } = 100;

    [JsonPropertyName("ornament_stat_type")]
    public string OrnamentStatType { get; set; } = string.Empty;

    [JsonPropertyName("ornament_stat_value")]
    public int OrnamentStatValue { get; set; }

    /// <summary>
    /// Holds JSON text inside a string, so it is written as a quoted string rather than a nested
    /// object. It defaults to the empty-object literal.
    /// </summary>
    [JsonPropertyName("dye_json")]
    public string DyeJson { get; set; } = "{}";

    [JsonPropertyName("extra_exchanged_points")]
    public int ExtraExchangedPoints { get; set; }

    [JsonPropertyName("level_granted_points")]
    public int LevelGrantedPoints { get; set; }

    [JsonPropertyName("total_skill_points_budget")]
    public int TotalSkillPointsBudget { get; set; }

    [JsonPropertyName("remaining_skill_points")]
    public int RemainingSkillPoints { get; set; }

    /// <summary>
    /// System.Text.Json writes the int keys as property-name strings and parses them back to ints.
    /// For example, an entry with key 1001 and value 3 appears as "1001":3 on the wire.
    /// </summary>
    [JsonPropertyName("skills")]
    public Dictionary<int, int> Skills { get; set; } = new Dictionary<int, int>();

    [JsonPropertyName("controlled_pet_ids")]
    public List<long> ControlledPetIds { get; set; } = new List<long>();

    [JsonPropertyName("is_battle_war_ride")]
    public bool IsBattleWarRide { get; set; }

    [JsonPropertyName("is_active_ride")]
    public bool IsActiveRide { get; set; }

    [JsonPropertyName("char_con_bonus")]
    public int CharConBonus { get; set; }

    [JsonPropertyName("char_mag_bonus")]
    public int CharMagBonus { get; set; }

    [JsonPropertyName("char_str_bonus")]
    public int CharStrBonus { get; set; }

    [JsonPropertyName("char_sta_bonus")]
    public int CharStaBonus { get; set; }

    [JsonPropertyName("char_agi_bonus")]
    public int CharAgiBonus { get; set; }
}

public sealed class GetMountListRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
}

public sealed class RideMountRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    /// <summary>
    /// Nullable, unlike mount_id in the other requests, so this body can be sent with no mount
    /// chosen and an absent property reads as null.
    /// </summary>
    [JsonPropertyName("mount_id")]
    public long? MountId { get; set; }
}

public sealed class ChangeMountMainAttrRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    /// <summary>
    /// Defaults to empty here, whereas MountInfoDto defaults its main_attribute to a non-empty
    /// label. A request that omits the field therefore carries an empty string.
    /// </summary>
    [JsonPropertyName("main_attribute")]
    public string MainAttribute { get; set; } = string.Empty;
}

public sealed class FeedMountGoodwillRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    [JsonPropertyName("item_uid")]
    public long ItemUid { get; set; }

    /// <summary>
    /// Defaults to 1 only when count is absent. An explicit 0 or a negative value in the payload is
    /// kept as sent.
    /// </summary>
    [JsonPropertyName("count")]
    public int Count { get; set; } = 1;
}

public sealed class FeedMountSatietyRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    [JsonPropertyName("item_uid")]
    public long ItemUid { get; set; }

    [JsonPropertyName("count")]
    public int Count { get; set; } = 1;
}

public sealed class AutoFeedMountSatietyRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    /// <summary>
    /// Defaults to 100, matching the default Satiety on MountInfoDto, when target_satiety is
    /// omitted.
    /// </summary>
    [JsonPropertyName("target_satiety")]
    public int TargetSatiety { get; set; } = 100;
}

public sealed class TrainMountExpRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    /// <summary>
    /// A long, matching the long Exp and NextLevelExp fields on MountInfoDto.
    /// </summary>
    [JsonPropertyName("exp_amount")]
    public long ExpAmount { get; set; }
}

public sealed class ControlPetMountRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }
}

public sealed class UncontrolPetMountRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }
}

public sealed class LearnMountSkillRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    [JsonPropertyName("skill_id")]
    public int SkillId { get; set; }
}

public sealed class ExchangeMountSkillPointRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }
}

public sealed class ResetMountSkillsRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }
}

public sealed class EquipMountOrnamentRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    [JsonPropertyName("mount_id")]
    public long MountId { get; set; }

    /// <summary>
    /// Both identifiers are nullable, so a request may carry either one, both or neither, and each
    /// stays null when absent.
    /// </summary>
    [JsonPropertyName("item_uid")]
    public long? ItemUid { get; set; }

    [JsonPropertyName("ornament_item_id")]
    public int? OrnamentItemId { get; set; }

    /// <summary>
    /// Has no initializer, so unlike the other string properties it is null rather than empty when
    /// stat_type is missing.
    /// </summary>
    [JsonPropertyName("stat_type")]
    public string StatType { get; set; }
}
