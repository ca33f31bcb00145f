/*
 * Defines the state and configuration model for a timed, grid-based extraction run. A top-level
 * instance state owns lists of chest, patrol and portal nodes, a temporary loot bag, an optional
 * channel (cast) state and a flag block. Positions use a value-type coordinate with Manhattan and
 * Euclidean distance helpers. An alert push record and a domain event carry data outward.
 * JSON-mapped config classes supply tier, rules, NPC and patrol-anchor settings, and their
 * property initializers act as defaults when a key is absent from the payload. Apart from the two
 * distance methods, these types hold data only.
 */
using Lordemex.SharedLogic.Interoperability;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ExtractionProcess;

/// <summary>
/// As a readonly record struct, two coordinates compare equal when both X and Y match. They
/// serialize to JSON as lowercase "x" and "y".
/// </summary>
public readonly record struct GridCoord(
    [property: JsonPropertyName("x")] int X,
    [property: JsonPropertyName("y")] int Y)
{
    /// <summary>
    /// Sums the absolute axis differences. For example, (0,0) to (3,-4) gives 3 + 4 = 7.
    /// </summary>
    public int ManhattanDistanceTo(GridCoord other)
    {
        return Math.Abs(X - other.X) + Math.Abs(Y - other.Y);
    }

    /// <summary>
    /// The differences are converted to double before squaring, so the squares are taken in
    /// floating point rather than int. For (0,0) to (3,-4) this gives sqrt(9 + 16) = 5.0.
    /// </summary>
    public double EuclideanDistanceTo(GridCoord other)
    {
        double dx = X - other.X;
        double dy = Y - other.Y;
        return Math.Sqrt((dx * dx) + (dy * dy));
    }
}

/// <summary>
/// 古冢机关宝箱实例
/// </summary>
public sealed class ExtractionChestNode
{
    public string ChestId { get; set; } = string.Empty;
    public GridCoord Position { get; set; }
    public ExtractionChestGrade Grade { get; set; } = ExtractionChestGrade.WoodenBox;
    public bool IsOpened { get; set; }
    /// <summary>
    /// A node created without an explicit wave reports wave 0.
    /// </summary>
    public int SpawnWaveIndex { get; set; } = 0;
}

/// <summary>
/// 古冢巡逻沙弥（巡逻怪）实例
/// </summary>
public sealed class ExtractionPatrolNode
{
    public string SpawnId { get; set; } = string.Empty;
    public ExtractionPatrolRank Rank { get; set; } = ExtractionPatrolRank.Normal;
    public GridCoord Position { get; set; }
    /// <summary>
    /// The start and end anchors are stored separately from Position, and MovingTowardsEnd starts
    /// true. A new patrol therefore begins heading toward EndAnchor.
    /// </summary>
    public GridCoord StartAnchor { get; set; }
    public GridCoord EndAnchor { get; set; }
    public bool MovingTowardsEnd { get; set; } = true;
    /// <summary>
    /// Defaults to the normal-rank encounter id even when Rank is set otherwise, unless the caller
    /// also assigns EncounterId.
    /// </summary>
    public string EncounterId { get; set; } = "enc_soudache_patrol_normal";
    /// <summary>
    /// Alert build-up is kept as an integer count of milliseconds, starting at 0.
    /// </summary>
    public int AccumulatedAlertMs { get; set; } = 0;
    public bool IsAlerted { get; set; }
    public bool IsDefeated { get; set; }
    public int SpawnWaveIndex { get; set; } = 0;
}

/// <summary>
/// 单向幻境传送阵节点
/// </summary>
public sealed class ExtractionPortalNode
{
    public string PortalId { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public GridCoord Position { get; set; }
    public bool IsActive { get; set; } = true;
}

/// <summary>
/// 警戒状态通知载荷
/// </summary>
public sealed record ExtractionAlertStatePush(
    string SpawnId,
    double AlertProgress,
    double DistanceGrids,
    bool IsInstantAggro,
    bool TriggerBattle,
    string EncounterId = null,
    bool ForbidEscape = true
);

/// <summary>
/// 古冢读条吟唱状态
/// </summary>
public sealed class ExtractionChannelState
{
    public ExtractionChannelKind Kind { get; set; } = ExtractionChannelKind.None;
    public string TargetNodeId { get; set; } = string.Empty;
    /// <summary>
    /// The start is an absolute tick in milliseconds (long), while the required duration is a
    /// relative span in milliseconds (int).
    /// </summary>
    public long ChannelStartTickMs { get; set; }
    public int RequiredDurationMs { get; set; }
    public GridCoord StartPosition { get; set; }
    public bool IsInterrupted { get; set; }
    /// <summary>
    /// Has no initializer, so it stays null until an interruption sets it. TargetNodeId, by
    /// contrast, starts empty.
    /// </summary>
    public string InterruptReason { get; set; }
}

/// <summary>
/// 临时录入背包内含的待提取物品对象
/// </summary>
public sealed class ExtractionTempLootItem
{
    public string TempItemUid { get; set; } = string.Empty;
    public int ItemTemplateId { get; set; }
    public string ItemName { get; set; } = string.Empty;
    public int Count { get; set; } = 1;
    public EconomyPoolTier PoolTier { get; set; } = EconomyPoolTier.Pool2_EndgameBreakthroughBound;
    /// <summary>
    /// Unless overwritten, an item defaults to a count of 1, a 4-star estimate, source "chest" and
    /// status "pending". UnidentifiedLuckTier defaults to null.
    /// </summary>
    public int EstimatedStarRating { get; set; } = 4;
    public string SourceKind { get; set; } = "chest";
    public string UnidentifiedLuckTier { get; set; }
    public string Status { get; set; } = "pending";
    public bool IsZodiacRingEasterEgg { get; set; } = false;
}

/// <summary>
/// All three flags default to false. The instance state creates one eagerly, so a freshly built
/// instance never has a null F2State.
/// </summary>
public sealed class ExtractionF2State
{
    public bool ShowAlertRedCirclesAndPatrolLines { get; set; } = false;
    public bool FreezeCountdown { get; set; } = false;
    public bool ForceNextCoffinZodiacRing { get; set; } = false;
}

/// <summary>
/// 古冢幻境副本顶层跨 Tick 实例持久化
/// </summary>
public sealed class ExtractionInstanceState
{
    public ulong RunId { get; set; }
    public long AccountId { get; set; }
    public long CharacterId { get; set; }
    public string TierId { get; set; } = "normal_tomb";
    public string ConfigVersion { get; set; } = "1.0.0";
    public uint FixedSeed { get; set; }
    public GridCoord SpawnPoint { get; set; }
    public GridCoord PlayerPosition { get; set; }
    public long CreatedAtTickMs { get; set; }
    public int ElapsedMs { get; set; }
    /// <summary>
    /// 8 * 60 = 480 seconds, the same as the RunDurationSeconds default. The two are separate
    /// literals, so changing one does not change the other.
    /// </summary>
    public int RemainingSeconds { get; set; } = 8 * 60;
    public ExtractionRunStatus Status { get; set; } = ExtractionRunStatus.Active;
    public List<ExtractionChestNode> Chests { get; set; } = new();
    public List<ExtractionPatrolNode> Patrols { get; set; } = new();
    public List<ExtractionPortalNode> Portals { get; set; } = new();
    public List<ExtractionTempLootItem> TempBagItems { get; set; } = new();
    /// <summary>
    /// The default 0.8 falls inside the 0.5 to 1.0 range given by the SixthMan preserve-ratio
    /// defaults in the rules config.
    /// </summary>
    public double RescuePreserveRatio { get; set; } = 0.8;
    /// <summary>
    /// Null by default, which distinguishes "no channel" from a channel of kind None.
    /// </summary>
    public ExtractionChannelState ActiveChannel { get; set; }
    public string AttachedRescueContractId { get; set; }
    /// <summary>
    /// Nullable, so "never recorded" (null) stays distinct from a disconnect at tick 0.
    /// </summary>
    public long? DisconnectedAtTickMs { get; set; }
    public int LastRespawnAtMs { get; set; }
    public int RespawnWavesTriggered { get; set; }
    public ExtractionF2State F2State { get; set; } = new();
    public bool IsInBattle { get; set; } = false;
    public string ActiveBattleEncounterId { get; set; }
}

/// <summary>
/// 触发十二辰星宿兽环掉落事件
/// </summary>
public sealed record ZodiacBeastRingTriggeredEvent(
    long AccountId,
    long CharacterId,
    ulong ExtractionRunId,
    string ChestId,
    int RingItemTemplateId,
    string RingItemName,
    string HookSource = "soudache_primordial_coffin"
) : IDomainEvent
{
    /// <summary>
    /// Captured once at construction from the current UTC clock. Because it is init-only, an object
    /// initializer or a with-expression can replace it.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

public sealed class SoudacheEntryNpcConfig
{
    /// <summary>
    /// These defaults take effect for any key the JSON payload leaves out, since System.Text.Json
    /// only overwrites properties whose keys are present.
    /// </summary>
    [JsonPropertyName("npc_key")] public string NpcKey { get; set; } = "1285_23";
    [JsonPropertyName("scene_id")] public int SceneId { get; set; } = 1285;
    [JsonPropertyName("npc_name")] public string NpcName { get; set; } = "鬼市·魅娘";
    [JsonPropertyName("x")] public int X { get; set; } = 64;
    [JsonPropertyName("y")] public int Y { get; set; } = 48;
}

public sealed class SoudacheTierConfig
{
    [JsonPropertyName("tier_id")] public string TierId { get; set; } = "normal_tomb";
    [JsonPropertyName("display_name")] public string DisplayName { get; set; } = "普通摸金层（古冢外围）";
    [JsonPropertyName("min_level")] public int MinLevel { get; set; } = 65;
    [JsonPropertyName("recommended_level")] public int RecommendedLevel { get; set; } = 69;
    [JsonPropertyName("luck_weight_multiplier")] public double LuckWeightMultiplier { get; set; } = 2.0;
    /// <summary>
    /// The JSON key is "monster_level_Floor", with a capital F, unlike the all-lowercase keys
    /// around it. Default System.Text.Json matching is case-sensitive, so a payload must use this
    /// exact casing.
    /// </summary>
    [JsonPropertyName("monster_level_Floor")] public int MonsterLevelFloor { get; set; } = 69;
}

public sealed class SoudacheRulesConfig
{
    [JsonPropertyName("run_duration_seconds")] public int RunDurationSeconds { get; set; } = 480;
    [JsonPropertyName("entry_merit_cost")] public int EntryMeritCost { get; set; } = 40;
    [JsonPropertyName("daily_max_runs")] public int DailyMaxRuns { get; set; } = 3;
    [JsonPropertyName("reconnect_grace_seconds")] public int ReconnectGraceSeconds { get; set; } = 180;
    [JsonPropertyName("tick_interval_ms")] public int TickIntervalMs { get; set; } = 200;
    [JsonPropertyName("alert_radius_grids")] public int AlertRadiusGrids { get; set; } = 8;
    [JsonPropertyName("instant_aggro_radius_grids")] public int InstantAggroRadiusGrids { get; set; } = 2;
    [JsonPropertyName("alert_buffer_seconds")] public double AlertBufferSeconds { get; set; } = 2.0;
    [JsonPropertyName("search_channel_seconds")] public double SearchChannelSeconds { get; set; } = 3.0;
    [JsonPropertyName("extract_channel_seconds")] public double ExtractChannelSeconds { get; set; } = 5.0;
    /// <summary>
    /// By default the per-grade chest counts sum to the total: 12 + 6 + 2 = 20. Nothing here
    /// enforces that sum when the values are edited.
    /// </summary>
    [JsonPropertyName("initial_chest_count")] public int InitialChestCount { get; set; } = 20;
    [JsonPropertyName("initial_wooden_box_count")] public int InitialWoodenBoxCount { get; set; } = 12;
    [JsonPropertyName("initial_jade_box_count")] public int InitialJadeBoxCount { get; set; } = 6;
    [JsonPropertyName("initial_primordial_coffin_count")] public int InitialPrimordialCoffinCount { get; set; } = 2;
    /// <summary>
    /// By default the per-rank patrol counts likewise sum to the total: 7 + 4 + 1 = 12. This is
    /// also not enforced by these types.
    /// </summary>
    [JsonPropertyName("initial_patrol_count")] public int InitialPatrolCount { get; set; } = 12;
    [JsonPropertyName("initial_normal_patrol_count")] public int InitialNormalPatrolCount { get; set; } = 7;
    [JsonPropertyName("initial_elite_patrol_count")] public int InitialElitePatrolCount { get; set; } = 4;
    [JsonPropertyName("initial_boss_patrol_count")] public int InitialBossPatrolCount { get; set; } = 1;
    [JsonPropertyName("extraction_portal_count")] public int ExtractionPortalCount { get; set; } = 3;
    /// <summary>
    /// With the 480-second run default, a 180-second interval falls at 180 s and 360 s within a
    /// run.
    /// </summary>
    [JsonPropertyName("respawn_interval_seconds")] public int RespawnIntervalSeconds { get; set; } = 180;
    [JsonPropertyName("respawn_min_distance_grids")] public int RespawnMinDistanceGrids { get; set; } = 15;
    [JsonPropertyName("respawn_chest_count")] public int RespawnChestCount { get; set; } = 8;
    [JsonPropertyName("respawn_patrol_count")] public int RespawnPatrolCount { get; set; } = 4;
    [JsonPropertyName("high_luck_special_skill_mult")] public double HighLuckSpecialSkillMult { get; set; } = 2.0;
    /// <summary>
    /// The default 0.03 corresponds to a 3 percent chance.
    /// </summary>
    [JsonPropertyName("zodiac_ring_easter_egg_prob")] public double ZodiacRingEasterEggProb { get; set; } = 0.03;
    [JsonPropertyName("zodiac_ring_item_template_id")] public int ZodiacRingItemTemplateId { get; set; } = 26009;
    [JsonPropertyName("zodiac_ring_item_name")] public string ZodiacRingItemName { get; set; } = "十二辰星宿兽环·古冢兽环";
    /// <summary>
    /// The default bounds give a preserve-ratio range of 0.5 to 1.0.
    /// </summary>
    [JsonPropertyName("sixth_man_min_preserve_ratio")] public double SixthManMinPreserveRatio { get; set; } = 0.5;
    [JsonPropertyName("sixth_man_max_preserve_ratio")] public double SixthManMaxPreserveRatio { get; set; } = 1.0;
    [JsonPropertyName("forbid_raw_silver_drop")] public bool ForbidRawSilverDrop { get; set; } = true;
    [JsonPropertyName("never_destroy_worn_equipment")] public bool NeverDestroyWornEquipment { get; set; } = true;
}

/// <summary>
/// Each anchor pair deserializes two GridCoord values from "start" and "end", each using
/// GridCoord's own "x"/"y" keys.
/// </summary>
public sealed class SoudachePatrolRouteAnchor
{
    [JsonPropertyName("start")] public GridCoord Start { get; set; }
    [JsonPropertyName("end")] public GridCoord End { get; set; }
}
