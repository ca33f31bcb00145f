namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Mail status codes shared by the server mailbox and signed-in client surfaces.
/// </summary>
public enum MailStatusCode
{
    /// <summary>
    /// Stored and sent numerically, so each explicit value must never change.
    /// </summary>
    Unread = 0,
    Read = 1,
    Claimed = 2,
    Deleted = 3,
    Expired = 4,
}
