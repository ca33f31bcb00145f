/*
 * Defines the JSON payloads for claiming one mail, claiming all, and deleting mail, plus two
 * server-to-client mail events, with every property bound to a snake_case key through
 * JsonPropertyName. The claim-all response and the sync event each carry a list of MailSummaryDto
 * beside unread and unclaimed-attachment counts. The new-mail event carries the same two counts
 * under the same key names. Strings and lists are initialized, so a key missing from incoming JSON
 * leaves them empty rather than null.
 */
using System;
using System.Text.Json.Serialization;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    [Serializable]
    public class MailClaimRequestDto
    {
        [JsonPropertyName("mail_uid")]
        public string MailUid { get; set; } = string.Empty;
    }

    [Serializable]
    public class MailClaimAllRequestDto
    {
        /// <summary>
        /// Has no properties, so it serializes to an empty JSON object, and System.Text.Json by
        /// default ignores any incoming keys.
        /// </summary>
        public MailClaimAllRequestDto()
        {
        }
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
        /// <summary>
        /// Skipped when null, so a response without a message has no message key at all, while
        /// every other field is always written.
        /// </summary>
        [JsonPropertyName("message")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Message { get; set; }
        [JsonPropertyName("claimed_mail_uids")]
        public List<string> ClaimedMailUids { get; set; } = new();
        [JsonPropertyName("mails")]
        public List<MailSummaryDto> Mails { get; set; } = new();
        [JsonPropertyName("unread_count")]
        public int UnreadCount { get; set; }
        [JsonPropertyName("unclaimed_attachment_count")]
        public int UnclaimedAttachmentCount { get; set; }
    }

    [Serializable]
    public class MailDeleteRequestDto
    {
        /// <summary>
        /// Skipped when null, so a request that sets only DeleteAllRead serializes as just the
        /// delete_all_read flag.
        /// </summary>
        [JsonPropertyName("mail_uid")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? MailUid { get; set; }
        [JsonPropertyName("delete_all_read")]
        public bool DeleteAllRead { get; set; }
    }

    [Serializable]
    public class MailNewNotifyEventDto
    {
        [JsonPropertyName("mail_uid")]
        public string MailUid { get; set; } = string.Empty;
        [JsonPropertyName("title")]
        public string Title { get; set; } = string.Empty;
        [JsonPropertyName("sender_name")]
        public string SenderName { get; set; } = string.Empty;
        [JsonPropertyName("has_attachments")]
        public bool HasAttachments { get; set; }
        [JsonPropertyName("unread_count")]
        public int UnreadCount { get; set; }
        [JsonPropertyName("unclaimed_attachment_count")]
        public int UnclaimedAttachmentCount { get; set; }
    }

    [Serializable]
    public class MailSyncEventDto
    {
        [JsonPropertyName("unread_count")]
        public int UnreadCount { get; set; }
        [JsonPropertyName("unclaimed_attachment_count")]
        public int UnclaimedAttachmentCount { get; set; }
        [JsonPropertyName("mails")]
        public List<MailSummaryDto> Mails { get; set; } = new();
    }
}
