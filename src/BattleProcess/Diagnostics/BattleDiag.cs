namespace Lordemex.SharedLogic.BattleProcess.Diagnostics;

/// <summary>
/// 战斗诊断输出门控。
/// 默认静默（0 IO）· 设环境变量 MXY_BATTLE_VERBOSE=1 才输出。
/// </summary>
public static class BattleDiag
{
    /// <summary>
    /// Read once at type initialization; only the exact string "1" enables output, and setting the
    /// property later overrides it.
    /// </summary>
    public static bool Verbose { get; set; } =
        Environment.GetEnvironmentVariable("MXY_BATTLE_VERBOSE") == "1";
    public static void V(string message)
    {
        if (Verbose) Console.WriteLine(message);
    }
}

public static class BattleDiagnosticFlags
{
    /// <summary>战后自动落盘开关 · 默认 false</summary>
    public static bool AutoDumpEnabled { get; set; } = false;
}
