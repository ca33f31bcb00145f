/*
 * A single logging call that takes a severity, a message and an exception. The levels rise in
 * order from Debug at 0 to Error at 3.
 */
using System;

namespace Lordemex.SharedLogic.BattleProcess.Diagnostics;

public enum BattleLogLevel
{
    Debug,
    Info,
    Warning,
    Error
}

public interface IBattleLogger
{
    void Log(BattleLogLevel level, string message, Exception exception);
}
