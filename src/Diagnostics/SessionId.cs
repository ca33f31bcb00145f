namespace Lordemex.SharedLogic.Diagnostics;

/// <summary>
/// 进程级会话标识（纯静态）。同一 sessionId 既写进崩溃元数据，
/// 也打到相关日志，便于按 sessionId grep 定位会话。
/// 不依赖任何外部日志库类型。
/// </summary>
public static class SessionId
{
    /// <summary>取 Guid 的前 16 个十六进制字符。</summary>
    public static string New() => Guid.NewGuid().ToString("N")[..16];
}
