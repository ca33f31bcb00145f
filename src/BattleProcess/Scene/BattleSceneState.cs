namespace Lordemex.SharedLogic.BattleProcess.Scene;

/// <summary>
/// 战斗场景状态。
/// </summary>
public enum BattleSceneState
{
    /// <summary>
    /// Values are persisted as numbers; append new states rather than renumbering.
    /// </summary>
    Waiting = 0,     // 等待
    Command = 1,     // 指令输入
    Calculating = 2, // 结算中
    Executing = 3    // 表现执行中
}
