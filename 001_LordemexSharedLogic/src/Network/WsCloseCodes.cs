namespace Lordemex.SharedLogic.Network;

/// <summary>
/// WebSocket 关闭码。
/// </summary>
public static class WsCloseCodes
{
    /// <summary>客户端版本过低，须升级.</summary>
    public const int ClientOutdated = 4426;
}
