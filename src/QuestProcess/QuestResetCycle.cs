/*
 * Two separate cycle enums with overlapping member names but different numbering. QuestResetCycle
 * starts at 1 and serializes as a number. CycleGranularity starts at 0, is written as names, and
 * adds EventCycle. For example, Daily is 1 in one and 0 in the other, so an integer cast between
 * them maps wrongly.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>ADD §2.2：与「玩家操作时间窗」相关的日常/周期维度。</summary>
public enum QuestResetCycle
{
    Daily = 1,
    Every4Days = 2,
    Weekly = 3,
    Monthly = 4,
    PerReincarnation = 5,
    Permanent = 6
}

/// <summary>ADD §2.2：与「状态栏世界/事件周期」相关的维度；与 <see cref="QuestResetCycle"/> 必须正交。</summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum CycleGranularity
{
    Daily = 0,
    Every4Days = 1,
    Weekly = 2,
    Monthly = 3,
    PerReincarnation = 4,
    Permanent = 5,
    EventCycle = 6
}
