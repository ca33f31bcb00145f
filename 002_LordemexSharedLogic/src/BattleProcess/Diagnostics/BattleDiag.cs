namespace Lordemex.SharedLogic.BattleProcess.Diagnostics;

/// <summary>
/// 战斗认知诊断域日志级别。
/// </summary>
public enum BattleLogLevel
{
    /// <summary>调试日志。</summary>
    Debug,
    /// <summary>普通信息日志。</summary>
    Info,
    /// <summary>警告日志。</summary>
    Warning,
    /// <summary>错误日志。</summary>
    Error
}

/// <summary>
/// 战斗认知诊断域日志抽象。
/// </summary>
public interface IBattleLogger
{
    /// <summary>
    /// 写入一条战斗诊断日志。
    /// </summary>
    void Log(BattleLogLevel level, string message, Exception? exception);
}
