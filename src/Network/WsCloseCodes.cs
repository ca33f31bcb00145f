namespace Lordemex.SharedLogic.Network;

/// <summary>WebSocket close codes that the server force-disconnects a session with.</summary>
public static class WsCloseCodes
{
    /// <summary>Protocol version mismatch (close-code 4426).</summary>
    public const int ClientOutdated = 4426;
}
