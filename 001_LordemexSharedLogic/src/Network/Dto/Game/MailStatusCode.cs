/*
 * Mail states have explicit integers, which fix their serialized numbers.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public enum MailStatusCode
{
    Unread = 0,
    Read = 1,
    Claimed = 2,
    Deleted = 3,
    Expired = 4
}
