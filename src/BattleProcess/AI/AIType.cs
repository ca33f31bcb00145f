/*
 * Numbering starts at 1, so the default value 0 of an unset AIType matches no named member.
 */
namespace Lordemex.SharedLogic.BattleProcess.AI;

public enum AIType
{
    DecisionTree = 1,
    StateMachine = 2,
    Script = 3
}
