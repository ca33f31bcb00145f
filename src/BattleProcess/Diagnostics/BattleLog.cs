/*
 * Routes battle-domain log calls to a replaceable IBattleLogger and lets callers suppress
 * everything below Error inside nested silent scopes. BeginSilentScope raises a depth counter held
 * in AsyncLocal, so suppression follows the current async flow, and disposing the returned scope
 * lowers it again. Debug, Info and Warn write only when the depth is zero, while Error always
 * reaches the logger.
 */
using System.Diagnostics;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Diagnostics;

/// <summary>
/// 战斗域日志门面。
/// 逻辑类只调 BattleLog;宿主通过 SetLogger 注入实现。
/// 默认 ConsoleBattleLogger 输出到控制台。
/// </summary>
public static class BattleLog
{
    private static IBattleLogger _logger = new ConsoleBattleLogger();

    // AsyncLocal 保存静默作用域嵌套深度 · 多线并跑互不串扰
    private static readonly AsyncLocal<int> _silentDepth = new();

    /// <summary>当前是否处于静默作用域内。沿 _silentDepth 嵌套深度判定。</summary>
    public static bool IsSilent => _silentDepth.Value > 0;

    /// <summary>
    /// 启动战斗静默作用域 · Dispose 退出。
    /// 作用域内 Debug/Info/Warn 不输出,Error 照常输出。
    /// </summary>
    public static IDisposable BeginSilentScope()
    {
        // Scopes stack: opening two gives depth 2, and output resumes only after both have been
        // disposed.
        _silentDepth.Value++;
        return new SilentScope();
    }

    private sealed class SilentScope : IDisposable
    {
        private bool _disposed;
        public void Dispose()
        {
            // The flag makes a second Dispose of the same scope a no-op, and the Math.Max clamp
            // keeps the depth from going below zero.
            if (_disposed) return;
            _disposed = true;
            BattleLog._silentDepth.Value = Math.Max(0, BattleLog._silentDepth.Value - 1);
        }
    }

    public static void SetLogger(IBattleLogger logger)
    {
        // Passing null installs a new console logger instead of storing null, so later log calls
        // still have a target.
        _logger = logger ?? new ConsoleBattleLogger();
    }

    /// <summary>Debug · 静默作用域内不输出。</summary>
    public static void Debug(string message)
    {
        if (BattleLog._silentDepth.Value == 0) _logger.Log(BattleLogLevel.Debug, message, null);
    }

    /// <summary>Info · 静默作用域内不输出。</summary>
    public static void Info(string message)
    {
        if (BattleLog._silentDepth.Value == 0) _logger.Log(BattleLogLevel.Info, message, null);
    }

    /// <summary>Warn · 静默作用域内不输出。</summary>
    public static void Warn(string message, Exception? ex = null)
    {
        if (BattleLog._silentDepth.Value == 0) _logger.Log(BattleLogLevel.Warning, message, ex);
    }

    /// <summary>Error 不守静默作用域:真故障始终输出。</summary>
    public static void Error(string message, Exception? ex = null) => _logger.Log(BattleLogLevel.Error, message, ex);
}

/// <summary>战斗域日志实现 · Console 输出(控制台宿主默认)。</summary>
internal sealed class ConsoleBattleLogger : IBattleLogger
{
    public void Log(BattleLogLevel level, string message, Exception? exception)
    {
        // A level outside the four known ones still prints, using the bare prefix.
        var prefix = level switch
        {
            BattleLogLevel.Debug => "[BATTLE·DBG]",
            BattleLogLevel.Info => "[BATTLE·INF]",
            BattleLogLevel.Warning => "[BATTLE·WRN]",
            BattleLogLevel.Error => "[BATTLE·ERR]",
            _ => "[BATTLE]"
        };
        // When an exception is given, its full ToString text, including any stack trace, is
        // appended after the message.
        if (exception != null)
            Console.WriteLine($"{prefix} {message} · {exception}");
        else
            Console.WriteLine($"{prefix} {message}");
    }
}
