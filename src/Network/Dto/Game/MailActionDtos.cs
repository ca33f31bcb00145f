/*
 * Request and response bodies for mail: listing, marking read, claiming one or all attachments,
 * and deleting. Marking read and claiming name a mail by its uid string; claim-all takes no
 * arguments and answers with counts, the claimed uids and a refreshed list of mail summaries.
 */
using Lordemex.SharedLogic.Network.Dto.Save;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// Serializable marks the type for runtime serialization; JSON key names still come from
    /// JsonPropertyName.
    /// </summary>
    [Serializable]
    public class MailListRequestDto
    {
        [JsonPropertyName("include_expired")]
        public bool IncludeExpired { get; set; } = false;
    }

    [Serializable]
    public class MailMarkReadRequestDto
    {
        [JsonPropertyName("mail_uid")]
        public string MailUid { get; set; } = string.Empty;
    }

    [Serializable]
    public class MailClaimRequestDto
    {
        [JsonPropertyName("mail_uid")]
        public string MailUid { get; set; } = string.Empty;
    }

    [Serializable]
    public class MailClaimAllRequestDto
    {
    }

    [Serializable]
    public class MailClaimAllResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        [JsonPropertyName("claimed_count")]
        public int ClaimedCount { get; set; }

        [JsonPropertyName("remaining_unclaimed_count")]
        public int RemainingUnclaimedCount { get; set; }

        [JsonPropertyName("stopped_due_to_bag_full")]
        public bool StoppedDueToBagFull { get; set; }

        [JsonPropertyName("message")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Message { get; set; }

        [JsonPropertyName("unread_count")]
        public int UnreadCount { get; set; }

        [JsonPropertyName("unclaimed_attachment_count")]
        public int UnclaimedAttachmentCount { get; set; }

        [JsonPropertyName("claimed_mail_uids")]
        public List<string> ClaimedMailUids { get; set; } = new List<string>();

        [JsonPropertyName("mails")]
        public List<MailSummaryDto> Mails { get; set; } = new List<MailSummaryDto>();
    }

    [Serializable]
    public class MailDeleteRequestDto
    {
        [JsonPropertyName("mail_uid")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? MailUid { get; set; }

        [JsonPropertyName("delete_all_read")]
        public bool DeleteAllRead { get; set; } = false;
    }
}
