/*
 * Integer values for the chat channel field; none is 0, so an unset field matches none.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>频道常量（channel 字段）.</summary>
public static class ChatChannel
{
    /// <summary>世界公屏.</summary>
    public const int World = 2;
    public const int System = 3;
    /// <summary>私聊.</summary>
    public const int Personal = 4;
}
