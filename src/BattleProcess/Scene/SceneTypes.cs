/*
 * Scene action keys and two scene enumerations. ActionSkillMap.NormalAttack is a numeric id kept
 * as a string, so it matches only that exact text, never an integer.
 */
namespace Lordemex.SharedLogic.BattleProcess.Scene;

public static class ActionSkillMap
{
    public const string NormalAttack = "10001";
    public const string Defend = "防御";
    public const string Protect = "保护";
}

public enum BattleSceneState
{
    Waiting,
    Command,
    Calculating,
    Executing
}

public enum PlayerKind
{
    Animation,
    Sound,
    Effect,
    FloatText,
    StatusIcon,
    Resource
}
