/*
 * Battle enumerations for actions, sides, speeds, state and unit kind, plus SkillSource string
 * constants. Only UnitType sets its numbers, starting at 1. The others count from 0 in declaration
 * order, so reordering their members changes the numbers they store.
 */
namespace Lordemex.SharedLogic.BattleProcess.Entities;

public enum BattleActionType
{
    Skill,
    Item,
    Defend,
    Escape,
    Capture,
    Summon,
    Recall,
    Protect
}

public enum BattleSide
{
    Player1,
    Player2
}

public enum BattleSpeed
{
    X1,
    X2,
    X4
}

public enum BattleState
{
    Preparing,
    InBattle,
    Finished
}

public static class SkillSource
{
    public const string Innate = "天生";
    public const string Active = "主动";
    public const string Status = "附加状态";
    public const string ExtraSpell = "追加法术";
    public const string GraciousFavor = "披坚执锐";
    public const string Sect = "师门";
    public const string Equip = "装备";
}

public enum UnitType
{
    Character = 1,
    Pet = 2,
    Summon = 3,
    WildMonster = 4,
    Elite = 5,
    Boss = 6
}
