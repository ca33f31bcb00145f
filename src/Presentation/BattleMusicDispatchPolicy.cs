/*
 * Battle music action kinds and dispatch routes; routes include None, while action kinds do not.
 */
namespace Lordemex.SharedLogic.Presentation;

public enum BattleMusicActionKind
{
    Change,
    Restore,
    Stop,
}

public enum BattleMusicDispatchRoute
{
    None,
    ById,
    ByEvent,
    RestoreDefaultPool,
    Stop,
}
