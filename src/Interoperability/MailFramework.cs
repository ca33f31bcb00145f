/*
 * Collects the string error codes for mail operations, the sender type tags and a check of whether
 * an account is online. Most of the codes carry a MAIL_ prefix, while BagFull uses the EC_ form
 * shared with the economy error codes.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Interoperability
{
    public static class MailErrorCodes
    {
        public const string NotFound = "MAIL_NOT_FOUND";
        public const string Expired = "MAIL_EXPIRED";
        public const string AlreadyClaimed = "MAIL_ALREADY_CLAIMED";
        public const string NoAttachments = "MAIL_NO_ATTACHMENTS";
        public const string BagFull = "EC_BAG_FULL";
        public const string UnclaimedAttachmentsDeleteRejected = "MAIL_HAS_UNCLAIMED_ATTACHMENTS";
        public const string InvalidRequest = "MAIL_INVALID_REQUEST";
    }

    public static class MailSenderTypes
    {
        public const string System = "system";
        public const string Quest = "quest";
        public const string Raid = "raid";
        public const string WorldBoss = "world_boss";
        public const string Gm = "gm";
        public const string Overflow = "overflow";
    }

    /// <summary> 账号在线状态查询。 </summary>
    public interface IAccountOnlineChecker
    {
        /// <summary>
        /// Unlike the mail service methods, this check is synchronous and is keyed only by account
        /// id.
        /// </summary>
        bool IsAccountOnline(long accountId);
    }
}
