/*
 * Defines immutable JSON payload records for four game operations: forcing a unit to move, showing
 * an action failure, changing battle music and playing a unit voice line. System.Text.Json
 * attributes map each property to a snake_case key. Nullable properties marked WhenWritingNull are
 * dropped from output when null, and all other properties are always written. Property
 * initializers supply defaults whenever a value is not set in code or is missing from incoming
 * JSON.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
public sealed record ForceMoveOpPayload
{
    [System.Text.Json.Serialization.JsonPropertyName("unit")]
    public int Unit { get; init; }

    /// <summary>
    /// ToX and ToY are set and omitted independently, so a payload may carry both target
    /// coordinates, only one, or neither.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("to_x")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public double? ToX { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("to_y")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public double? ToY { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("move_ticks")]
    public int MoveTicks { get; init; }

    /// <summary>
    /// Finish is "return_home" unless set, and ReturnTicks is written as 0 unless given.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("finish")]
    public string Finish { get; init; } = "return_home";

    [System.Text.Json.Serialization.JsonPropertyName("return_ticks")]
    public int ReturnTicks { get; init; }
}

public sealed record ActionFailOpPayload
{
    [System.Text.Json.Serialization.JsonPropertyName("unit")]
    public int Unit { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("duration_ticks")]
    public int DurationTicks { get; init; }

    /// <summary>
    /// A null TipText removes the "tip_text" key entirely, so readers see a missing key rather than
    /// a JSON null.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("tip_text")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public string? TipText { get; init; }
}

public sealed record BattleMusicOpPayload
{
    /// <summary>
    /// Action is "change" unless set. Loop (below) is true, so a payload built without initializers
    /// still loops.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("action")]
    public string Action { get; init; } = "change";

    [System.Text.Json.Serialization.JsonPropertyName("music_id")]
    public int MusicId { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("music_event")]
    public string MusicEvent { get; init; } = string.Empty;

    /// <summary>
    /// IsAdvanced has three states: null drops the key, while an explicit false is still written.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("is_advanced")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public bool? IsAdvanced { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("fade_ms")]
    public int FadeMs { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("loop")]
    public bool Loop { get; init; } = true;
}

public sealed record BattleVoiceOpPayload
{
    [System.Text.Json.Serialization.JsonPropertyName("unit")]
    public int Unit { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("voice_id")]
    public string VoiceId { get; init; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("sound_project")]
    public string SoundProject { get; init; } = string.Empty;

    /// <summary>
    /// An unset payload writes PriorityTier "role", Scene "action", Volume 1.0 and PreemptLower
    /// true, while Clear and MuteActions stay false.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("priority_tier")]
    public string PriorityTier { get; init; } = "role";

    [System.Text.Json.Serialization.JsonPropertyName("priority")]
    public int Priority { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("scene")]
    public string Scene { get; init; } = "action";

    [System.Text.Json.Serialization.JsonPropertyName("volume")]
    public float Volume { get; init; } = 1.0f;

    [System.Text.Json.Serialization.JsonPropertyName("duration_ms")]
    public int DurationMs { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("clear")]
    public bool Clear { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("preempt_lower")]
    public bool PreemptLower { get; init; } = true;

    [System.Text.Json.Serialization.JsonPropertyName("mute_actions")]
    public bool MuteActions { get; init; }
}
}
