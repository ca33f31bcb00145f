using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Wire contract for the `phase_step` op. It carries the current phase index and count, the phase
/// name and the cut-in asset for one unit.
///
/// Defaults let a partial emit (e.g. only `unit` + `phase_name`) still render.
/// </summary>
public sealed record PhaseStepOpPayload
{
    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    /// <summary>
    /// Indexes are one-based by default, so the first of three phases is sent as phase_index 1 with
    /// phase_count 3.
    /// </summary>
    [JsonPropertyName("phase_index")]
    public int PhaseIndex { get; init; } = 1;

    [JsonPropertyName("phase_count")]
    public int PhaseCount { get; init; } = 1;

    [JsonPropertyName("phase_name")]
    public string PhaseName { get; init; } = string.Empty;

    [JsonPropertyName("cutin_asset_id")]
    public string CutinAssetId { get; init; } = string.Empty;
}

/// <summary>
/// Wire contract for the `hp_bar_style` op. It carries the bar style, segment layout and HP cap
/// for one unit.
/// </summary>
public sealed record HpBarStyleOpPayload
{
    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    [JsonPropertyName("style")]
    public string Style { get; init; } = "standard";

    [JsonPropertyName("segments")]
    public int Segments { get; init; } = 1;

    /// <summary>
    /// Defaults to 1 alongside Segments = 1, so an unset bar is a single segment that is also the
    /// current one.
    /// </summary>
    [JsonPropertyName("current_segment")]
    public int CurrentSegment { get; init; } = 1;

    /// <summary>
    /// -1 is the default and is always written, since only the nullable fields are dropped when
    /// unset; the client receives it whenever no cap is set.
    /// </summary>
    [JsonPropertyName("hp_cap")]
    public int HpCap { get; init; } = -1;

    [JsonPropertyName("boss_name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? BossName { get; init; }

    /// <summary>
    /// Optional ratio override for the current bar; left out of the payload when null.
    /// </summary>
    [JsonPropertyName("current_bar_ratio")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public float? CurrentBarRatio { get; init; }

    /// <summary>
    /// Optional bar visibility override; left out of the payload when null.
    /// </summary>
    [JsonPropertyName("visible")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? Visible { get; init; }
}

/// <summary>
/// Wire contract for the `buff_layer_badge` op. It carries the buff id, stack count, remaining
/// turns and red-dot state of one unit's buff badge.
/// </summary>
public sealed record BuffLayerBadgeOpPayload
{
    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    [JsonPropertyName("buff_id")]
    public string BuffId { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to 1 so a badge sent without a count still shows one stack rather than zero.
    /// </summary>
    [JsonPropertyName("stacks")]
    public int Stacks { get; init; } = 1;

    /// <summary>
    /// Zero is written even when Permanent is true; the two fields travel independently and nothing
    /// here ties them together.
    /// </summary>
    [JsonPropertyName("remaining_turns")]
    public int RemainingTurns { get; init; }

    [JsonPropertyName("permanent")]
    public bool Permanent { get; init; }

    [JsonPropertyName("show_red_dot")]
    public bool ShowRedDot { get; init; }

    /// <summary>
    /// Non-nullable with a true default, so unlike the nullable Visible on the HP bar it is always
    /// written and cannot be left out.
    /// </summary>
    [JsonPropertyName("visible")]
    public bool Visible { get; init; } = true;
}

/// <summary>
/// Wire contract for `school_gauge`. It carries the gauge value of a school's UI control for one
/// unit.
/// </summary>
public sealed record SchoolGaugeOpPayload
{
    [JsonPropertyName("unit")]
    public int Unit { get; init; }

    [JsonPropertyName("school_key")]
    public string SchoolKey { get; init; } = string.Empty;

    [JsonPropertyName("mode")]
    public string Mode { get; init; } = "generic";

    [JsonPropertyName("value")]
    public int Value { get; init; }

    /// <summary>
    /// With the defaults, a Value of 40 against MaxValue 100 fills 40 percent of the gauge.
    /// </summary>
    [JsonPropertyName("max_value")]
    public int MaxValue { get; init; } = 100;

    [JsonPropertyName("label")]
    public string Label { get; init; } = string.Empty;

    [JsonPropertyName("visible")]
    public bool Visible { get; init; } = true;

    /// <summary>
    /// Optional resource id shown with the gauge; left out of the payload when null.
    /// </summary>
    [JsonPropertyName("resource_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? ResourceId { get; init; }

    /// <summary>
    /// Null leaves the key out of the payload entirely, so the client's own default applies; false
    /// is still written and is a distinct, explicit value.
    /// </summary>
    [JsonPropertyName("immediate")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? Immediate { get; init; }

    [JsonPropertyName("sub_value")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? SubValue { get; init; }
}
