/*
 * Defines the JSON shape of one visual frame of a battle timeline. The top-level snapshot carries
 * round, tick and version, plus optional identifiers and timing. It also holds lists of per-unit
 * stance, mark, badge, gauge and boss-phase entries, and an optional battlefield environment
 * object. JsonPropertyName attributes fix every C# property to a snake_case key, so renaming a
 * property leaves the wire format unchanged but editing a key string does not. Nullable properties
 * marked WhenWritingNull are dropped from output when null. Non-nullable numbers, booleans and
 * strings are always written, even when zero, false or empty.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 权威战斗时间线里一帧的视觉配套数据。
/// 它只描述“这一帧应该怎么显示”，不直接改动底层数值。
/// </summary>
public sealed class BattleVisualSnapshotDto
{
    /// <summary>
    /// 当前快照所属的战斗轮次。
    /// 客户端渲染时优先用这个值定位“现在播到第几轮”。
    /// </summary>
    [JsonPropertyName("round")]
    public int Round { get; set; }

    /// <summary>
    /// 当前快照对应的逻辑 tick。
    /// 它和 round 一样是客户端时间轴对齐的重要依据。
    /// </summary>
    [JsonPropertyName("tick")]
    public int Tick { get; set; }

    /// <summary>
    /// 快照协议版本号。
    /// 以后新增视觉字段时，客户端可以据此判断如何兼容旧数据。
    /// </summary>
    [JsonPropertyName("snapshot_version")]
    public int SnapshotVersion { get; set; } = 1;

    /// <summary>
    /// 这个快照关联的权威战斗 ID。
    /// 客户端可用它确认自己渲染的是不是同一场战斗。
    /// </summary>
    [JsonPropertyName("battle_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? BattleId { get; set; }

    /// <summary>
    /// 当前快照覆盖到服务器真实动作队列的哪一个序号。
    /// 这样客户端可以零猜测地区分“战斗已经结算完成”和“只是本地视觉还没播到”。
    /// </summary>
    [JsonPropertyName("authoritative_action_seq")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public long? AuthoritativeActionSeq { get; set; }

    /// <summary>
    /// 这份快照是在哪个时机抛给客户端的。
    /// 这样客户端不会再把“提前露面的状态”误当成“这一帧已经正式开始这么显示”。
    /// </summary>
    [JsonPropertyName("snapshot_timing")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? SnapshotTiming { get; set; }

    /// <summary>
    /// 这一帧之前就应该稳定存在的单位姿态列表。
    /// 客户端会用它来驱动单位停留的姿态动画。
    /// </summary>
    [JsonPropertyName("unit_stances")]
    public List<BattleUnitStanceSnapshotDto> UnitStances { get; set; } = new();

    /// <summary>
    /// 当前单位脚上可以贴出来的小标记。
    /// 比如印记、Buff 角标这类东西，都会走这里。
    /// </summary>
    [JsonPropertyName("active_marks")]
    public List<BattleActiveMarkSnapshotDto> ActiveMarks { get; set; } = new();

    /// <summary>
    /// 当前单位头顶可以贴出来的状态徽标。
    /// 这类徽标通常表示持续中的状态，而不是一次性的飘字。
    /// </summary>
    [JsonPropertyName("buff_badges")]
    public List<BattleBuffBadgeSnapshotDto> BuffBadges { get; set; } = new();

    /// <summary>
    /// 学派气势槽的可视化快照。
    /// 客户端负责把这些数值渲染成填充条，但不能自己再去改权威数值。
    /// </summary>
    [JsonPropertyName("school_gauges")]
    public List<BattleSchoolGaugeSnapshotDto> SchoolGauges { get; set; } = new();

    /// <summary>
    /// Boss 战的阶段展示数据。
    /// 客户端会据此切换名字、阶段和血条样式。
    /// </summary>
    [JsonPropertyName("boss_phases")]
    public List<BattleBossPhaseSnapshotDto> BossPhases { get; set; } = new();

    /// <summary>
    /// 这次战局更细的环境状态。
    /// 天气、遮罩、镜头、阵型和特效都会放在这里。
    /// </summary>
    [JsonPropertyName("battle_env")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public BattleEnvSnapshotDto? BattleEnv { get; set; }

    /// <summary>
    /// 这份快照是不是“完整快照”。
    /// 完整快照需要把截至当前时点的增量状态全部带上，客户端收到它以后才能把表现层拉到这一刻。
    /// </summary>
    [JsonPropertyName("is_full")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? IsFull { get; set; }
}

/// <summary>
/// Boss 阶段展示项。
/// 它描述的是“某个单位当前应该露出哪一段 Boss 血条/名称”，而不是底层战斗数值本身。
/// </summary>
public sealed class BattleBossPhaseSnapshotDto
{
    /// <summary>
    /// Unit number this boss display entry belongs to; it has no initializer, so an entry whose
    /// JSON lacks unit_number deserializes with 0 here.
    /// </summary>
    [JsonPropertyName("unit_number")]
    public int UnitNumber { get; set; }

    [JsonPropertyName("boss_name")]
    public string BossName { get; set; } = string.Empty;

    /// <summary>
    /// PhaseIndex and PhaseCount both start at 1, so an entry that never sets them serializes as
    /// phase 1 of 1 rather than 0 of 0.
    /// </summary>
    [JsonPropertyName("phase_index")]
    public int PhaseIndex { get; set; } = 1;

    [JsonPropertyName("phase_count")]
    public int PhaseCount { get; set; } = 1;

    [JsonPropertyName("phase_name")]
    public string PhaseName { get; set; } = string.Empty;

    /// <summary>
    /// Visible is omitted from output when null, which gives receivers three distinguishable
    /// states: key absent, true or false.
    /// </summary>
    [JsonPropertyName("visible")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? Visible { get; set; }

    /// <summary>
    /// Defaults to the non-empty style string boss_multi, so every new entry carries that style
    /// unless a sender overwrites it.
    /// </summary>
    [JsonPropertyName("hp_bar_style")]
    public string HpBarStyle { get; set; } = "boss_multi";

    /// <summary>
    /// TotalBars, CurrentBar and CurrentBarRatio all start at 1, so an untouched entry describes
    /// one bar at ratio 1.
    /// </summary>
    [JsonPropertyName("total_bars")]
    public int TotalBars { get; set; } = 1;

    [JsonPropertyName("current_bar")]
    public int CurrentBar { get; set; } = 1;

    [JsonPropertyName("current_bar_ratio")]
    public float CurrentBarRatio { get; set; } = 1f;

    /// <summary>
    /// HpCap is nullable and dropped from JSON when null, unlike the int bar fields above which are
    /// written even at their defaults.
    /// </summary>
    [JsonPropertyName("hp_cap")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? HpCap { get; set; }

    /// <summary>
    /// CutinAssetId disappears from output when null, while BossName and PhaseName are always
    /// written, as empty strings if never set.
    /// </summary>
    [JsonPropertyName("cutin_asset_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? CutinAssetId { get; set; }
}

/// <summary>
/// Battlefield-wide presentation state for a single snapshot frame.
/// </summary>
public sealed class BattleEnvSnapshotDto
{
    /// <summary>
    /// Weather defaults to the string none rather than empty, so an env object always reports some
    /// weather value.
    /// </summary>
    [JsonPropertyName("weather")]
    public string Weather { get; set; } = "none";

    [JsonPropertyName("overlay_preset")]
    public string OverlayPreset { get; set; } = string.Empty;

    /// <summary>
    /// DimAlpha and both camera offsets start at 0 and CameraZoom starts at 1, so a fresh env
    /// object carries zero dim alpha, zero offsets and zoom 1.
    /// </summary>
    [JsonPropertyName("dim_alpha")]
    public float DimAlpha { get; set; }

    [JsonPropertyName("camera_offset_x")]
    public float CameraOffsetX { get; set; }

    [JsonPropertyName("camera_offset_y")]
    public float CameraOffsetY { get; set; }

    [JsonPropertyName("camera_zoom")]
    public float CameraZoom { get; set; } = 1f;

    /// <summary>
    /// FormationPreset sits beside separate ally and enemy presets further down; all three are
    /// nullable and dropped when null, so a sender may fill any combination and only the set ones
    /// appear in JSON.
    /// </summary>
    [JsonPropertyName("formation_preset")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? FormationPreset { get; set; }

    [JsonPropertyName("fx_id")]
    public string FxId { get; set; } = string.Empty;

    [JsonPropertyName("blend")]
    public string Blend { get; set; } = string.Empty;

    /// <summary>
    /// EnvAssetId, WeatherAssetId and the formation asset ids are each omitted when null, so only
    /// the assets a frame actually names are serialized.
    /// </summary>
    [JsonPropertyName("env_asset_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? EnvAssetId { get; set; }

    [JsonPropertyName("weather_asset_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? WeatherAssetId { get; set; }

    [JsonPropertyName("formation_asset_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? FormationAssetId { get; set; }

    [JsonPropertyName("ally_formation_preset")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? AllyFormationPreset { get; set; }

    [JsonPropertyName("enemy_formation_preset")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? EnemyFormationPreset { get; set; }

    [JsonPropertyName("ally_formation_asset_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? AllyFormationAssetId { get; set; }

    [JsonPropertyName("enemy_formation_asset_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? EnemyFormationAssetId { get; set; }

    /// <summary>
    /// WeatherIntensity is omitted when null, whereas DimAlpha is a plain float and always goes
    /// out, even as 0.
    /// </summary>
    [JsonPropertyName("weather_intensity")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public float? WeatherIntensity { get; set; }

    /// <summary>
    /// From here on every field is a non-nullable value type without WhenWritingNull, so each is
    /// written on every serialization, even when 0 or false.
    /// </summary>
    [JsonPropertyName("field_skill_id")]
    public int FieldSkillId { get; set; }

    /// <summary>
    /// ImgTick and the camp offsets are double while the camera offsets above are float; all become
    /// JSON numbers, but each keeps its own precision on read.
    /// </summary>
    [JsonPropertyName("img_tick")]
    public double ImgTick { get; set; }

    [JsonPropertyName("draw_style")]
    public int DrawStyle { get; set; }

    [JsonPropertyName("camp_offset_x")]
    public double CampOffsetX { get; set; }

    [JsonPropertyName("camp_offset_y")]
    public double CampOffsetY { get; set; }

    [JsonPropertyName("enemy_camp")]
    public bool EnemyCamp { get; set; }

    [JsonPropertyName("persistent_enemy_hp")]
    public bool PersistentEnemyHp { get; set; }

    [JsonPropertyName("turn_timeout_delta_sec")]
    public int TurnTimeoutDeltaSec { get; set; }

    /// <summary>
    /// Bopen is an int, not a bool, and is always serialized, as 0 when unset.
    /// </summary>
    [JsonPropertyName("bopen")]
    public int Bopen { get; set; }
}
