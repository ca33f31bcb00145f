/*
 * Chat channel ids are plain ints, and the values start at 2, not 0.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>Canonical chat channels.</summary>
public static class ChatChannel
{
    public const int World  = 2;
    public const int System = 3;
    public const int Personal = 4;
}
