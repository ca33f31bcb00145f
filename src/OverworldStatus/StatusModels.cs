/*
 * Enums behind status definitions. None of them carries a string converter, so System.Text.Json
 * writes them as numbers by default. Their explicit values keep those numbers fixed if members are
 * reordered.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.OverworldStatus;

public enum StatusPolarity
{
    Buff = 0,
    Debuff = 1
}

public enum StatusDurationModel
{
    Timed = 0,
    Infinite = 1,
    UntilRemoved = 2
}

public enum StatusStacking
{
    None = 0,
    RefreshDuration = 1,
    AppendDuration = 2,
    IndependentTimers = 3,
    Strongest = 4
}

public enum StatusSource
{
    Item = 0,
    Skill = 1,
    Scene = 2,
    Equip = 3
}

public enum StatusScope
{
    Account = 0,
    Character = 1
}
