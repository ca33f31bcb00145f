/*
 * BattleWinner is written by name and ChainQueueMode goes through ChainQueueModeJsonConverter. The
 * last two enums carry no converter and are written as numbers. In the first three enums, None is
 * 0 and is therefore the default.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Protocol;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum BattleWinner
{
    None,
    Ally,
    Enemy
}

[JsonConverter(typeof(ChainQueueModeJsonConverter))]
public enum ChainQueueMode
{
    None,
    MergeSameTarget,
    MergeSameTargetRecursive,
    ReplaceExisting
}

public enum ChainTriggerKind
{
    None,
    Counter,
    CounterShuLuoZhou,
    CounterAttack,
    SuperCounterAttack,
    SkillCallSelf
}

public enum ProtocolCategory
{
    BattleProtocol = 1,
    BattleUIProtocol = 2,
    BattleResultProtocol = 3,
    GlobalProtocol = 4
}
