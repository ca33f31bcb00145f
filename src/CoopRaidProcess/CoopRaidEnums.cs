/*
 * Enumerations for raids and world bosses. The five raid enums carry JsonStringEnumConverter and
 * travel by name, so renaming a member changes its JSON text. The two world-boss enums have no
 * converter, so System.Text.Json writes them as numbers, and reordering their members changes the
 * stored value.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.CoopRaidProcess;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum CoopRaidMode
{
    ModeB_MultiSquadSplit,
    ModeC_FivePlayerElite,
    ModeD_ElasticHybrid
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum CoopRaidRoomStatus
{
    Lobby,
    InProgress,
    GrandBossPhase,
    Cleared,
    Aborted
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum RaidClearRating
{
    None,
    S,
    A,
    B
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum RaidStageNodeStatus
{
    Locked,
    Available,
    HalfArmed,
    Cleared
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum RaidStageNodeType
{
    AltarBreak,
    SimultaneousKill,
    EscortCart,
    GrandBossSharedHp
}

public enum WorldBossRewardTier
{
    None,
    Guaranteed,
    Elite,
    Apex
}

public enum WorldBossSessionStatus
{
    Active,
    Defeated,
    Expired,
    Settled
}
