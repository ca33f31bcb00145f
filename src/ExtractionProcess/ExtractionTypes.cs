/*
 * Types for an extraction mode: channel kinds, chest grades, patrol ranks and run statuses, plus
 * the ExtractionIds string constants. Every enum here uses JsonStringEnumConverter, so JSON holds
 * member names. ExtractionChannelKind counts from None as 0, while the other three start at 1,
 * which leaves their default 0 unnamed.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ExtractionProcess;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ExtractionChannelKind
{
    None,
    SearchChest,
    ExtractPortal
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ExtractionChestGrade
{
    /// <summary>
    /// The grades are set to 1, 2 and 3, so comparing them by number orders them as declared.
    /// </summary>
    WoodenBox = 1,
    JadeBox = 2,
    PrimordialCoffin = 3
}

/// <summary>
/// The ids fall into groups by prefix: source ids, tier ids, reward tables beginning rt_soudache_,
/// encounters beginning enc_soudache_patrol_, and the F2 entries.
/// </summary>
public static class ExtractionIds
{
    public const string ConfigDomainKey = "extraction";
    public const string EconomySystemDomain = "gp.hardcore.soudache";
    public const string SourceEntryTicket = "entry_ticket";
    public const string SourceExtractSuccess = "extract_success";
    public const string SourceSixthManRescue = "sixth_man_rescue_extract";
    public const string SourceShatteredAudit = "wipe_or_timeout_shattered";
    public const string TierNormalTomb = "normal_tomb";
    public const string TierAbyssTomb = "abyss_tomb";
    public const string RewardTableWoodenBox = "rt_soudache_chest_wooden";
    public const string RewardTableJadeBox = "rt_soudache_chest_jade";
    public const string RewardTablePrimordialCoffin = "rt_soudache_chest_coffin";
    public const string RewardTableMonsterDrop = "rt_soudache_monster_drop";
    public const string EncounterPatrolNormal = "enc_soudache_patrol_normal";
    public const string EncounterPatrolElite = "enc_soudache_patrol_elite";
    public const string EncounterPatrolBoss = "enc_soudache_patrol_boss";
    public const string F2ToggleAlertRedCircles = "toggle_alert_red_circles";
    public const string F2TeleportNearestPortal = "teleport_nearest_portal";
    public const string F2FillTestBlindBoxes5 = "fill_test_blind_boxes_5";
    public const string F2FreezeCountdown = "freeze_countdown";
    public const string F2ForceNextCoffinZodiacRing = "force_next_coffin_zodiac_ring";
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ExtractionPatrolRank
{
    Normal = 1,
    Elite = 2,
    Boss = 3
}

/// <summary>
/// Numbers 1 to 5 are set explicitly, so reordering the members keeps them; JSON still carries the
/// names.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ExtractionRunStatus
{
    Active = 1,
    Extracted = 2,
    WipedShattered = 3,
    TimedOutShattered = 4,
    RescuedBySixthMan = 5
}
