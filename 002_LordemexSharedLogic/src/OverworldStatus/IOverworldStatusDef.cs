/*
 * Read-only definition of one overworld status: id, display text and icon, polarity, duration
 * model and default length, stacking rule with a stack cap, dispel tags, an optional exclusive
 * group, source, scope and warning lead time, plus text keys for apply, warn and expire messages.
 */
namespace Lordemex.SharedLogic.OverworldStatus;

public interface IOverworldStatusDef
{
    int             StatusId          { get; }
    string          Name              { get; }
    string          IconRef           { get; }
    string          Description       { get; }
    StatusPolarity  Polarity          { get; }
    StatusDurationModel DurationModel { get; }
    int             DefaultDurationSec { get; }
    StatusStacking  Stacking          { get; }
    int             MaxStacks         { get; }
    string[]        DispelTags        { get; }
    /// <summary>
    /// This is the only nullable string here, so a status may belong to no exclusive group.
    /// </summary>
    string?         ExclusiveGroup    { get; }
    StatusSource    Source            { get; }
    StatusScope     Scope             { get; }
    int             WarnBeforeSec     { get; }
    string          ApplyTextKey      { get; }
    string          WarnTextKey       { get; }
    string          ExpireTextKey     { get; }
}

public enum StatusPolarity      { Buff, Debuff }
public enum StatusDurationModel { Timed, Infinite, UntilRemoved }
public enum StatusStacking      { None, RefreshDuration, AppendDuration, IndependentTimers, Strongest }
public enum StatusSource        { Item, Skill, Scene, Equip }
public enum StatusScope         { Account, Character }
