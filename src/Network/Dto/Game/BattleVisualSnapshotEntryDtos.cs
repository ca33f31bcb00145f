using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// One unit's standing state in a BattleVisualSnapshotDto (unit_stances): HuanMo form, local speed,
/// skill-skin set, war ride and head effect. A null flag or time means "not sent"; readers keep
/// what they had (Pan11SchoolQteSpeedupState, Pan12SkillSkinAndMountState). Times are milliseconds.
/// </summary>
public sealed class BattleUnitStanceSnapshotDto
{
    [JsonPropertyName("unit_number")]
    public int UnitNumber { get; set; }

    [JsonPropertyName("huan_mo_form")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? HuanMoForm { get; set; }

    [JsonPropertyName("local_speed_multiplier")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public float? LocalSpeedMultiplier { get; set; }

    [JsonPropertyName("local_speed_scope")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? LocalSpeedScope { get; set; }

    [JsonPropertyName("local_speed_remaining_ms")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? LocalSpeedRemainingMs { get; set; }

    [JsonPropertyName("skill_skin_set_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? SkillSkinSetId { get; set; }

    [JsonPropertyName("ride_active")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? RideActive { get; set; }

    [JsonPropertyName("ride_mount_key")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? RideMountKey { get; set; }

    [JsonPropertyName("avatar_effect_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? AvatarEffectId { get; set; }

    [JsonPropertyName("avatar_effect_key")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? AvatarEffectKey { get; set; }

    [JsonPropertyName("avatar_effect_asset_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? AvatarEffectAssetId { get; set; }

    [JsonPropertyName("avatar_effect_slot")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? AvatarEffectSlot { get; set; }

    [JsonPropertyName("avatar_effect_loop")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? AvatarEffectLoop { get; set; }

    [JsonPropertyName("avatar_effect_remaining_ms")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? AvatarEffectRemainingMs { get; set; }
}

/// <summary>
/// One mark above or below a unit (active_marks): kind "tactics", "intent" or "foot_indicator"
/// (BattleHudIndicatorState); keyed by unit, kind and mark id (Pan09SnapshotReconciler).
/// </summary>
public sealed class BattleActiveMarkSnapshotDto
{
    [JsonPropertyName("unit_number")]
    public int UnitNumber { get; set; }

    [JsonPropertyName("mark_id")]
    public string MarkId { get; set; } = string.Empty;

    [JsonPropertyName("kind")]
    public string Kind { get; set; } = string.Empty;

    [JsonPropertyName("label")]
    public string Label { get; set; } = string.Empty;

    [JsonPropertyName("severity")]
    public string Severity { get; set; } = string.Empty;

    [JsonPropertyName("camp")]
    public string Camp { get; set; } = string.Empty;

    [JsonPropertyName("target_unit")]
    public int TargetUnit { get; set; }

    [JsonPropertyName("arrow_angle_deg")]
    public float ArrowAngleDeg { get; set; }
}

/// <summary>
/// One buff badge over a unit (buff_badges); keyed by unit and trimmed buff id, and dropped without
/// a buff id (Pan09SnapshotReconciler). Same wire names as the buff_layer_badge op.
/// </summary>
public sealed class BattleBuffBadgeSnapshotDto
{
    [JsonPropertyName("unit_number")]
    public int UnitNumber { get; set; }

    [JsonPropertyName("buff_id")]
    public string BuffId { get; set; } = string.Empty;
}

/// <summary>
/// One school gauge (school_gauges); same fields as the school_gauge op. A MaxValue of 0 or less
/// reads as 100 (Pan11SchoolQteSpeedupState).
/// </summary>
public sealed class BattleSchoolGaugeSnapshotDto
{
    [JsonPropertyName("unit_number")]
    public int UnitNumber { get; set; }

    [JsonPropertyName("school_key")]
    public string SchoolKey { get; set; } = string.Empty;

    [JsonPropertyName("mode")]
    public string Mode { get; set; } = "generic";

    [JsonPropertyName("value")]
    public int Value { get; set; }

    [JsonPropertyName("max_value")]
    public int MaxValue { get; set; } = 100;

    [JsonPropertyName("label")]
    public string Label { get; set; } = string.Empty;

    [JsonPropertyName("visible")]
    public bool Visible { get; set; } = true;

    [JsonPropertyName("resource_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? ResourceId { get; set; }

    [JsonPropertyName("sub_value")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? SubValue { get; set; }
}
