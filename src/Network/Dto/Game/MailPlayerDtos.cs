using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// One mail as the player's mail list shows it; IMailService returns it from list, claim and
    /// delete calls.
    /// </summary>
    [Serializable]
    public class MailSummaryDto
    {
        [JsonPropertyName("mail_uid")]
        public string MailUid { get; set; } = string.Empty;
        [JsonPropertyName("title")]
        public string Title { get; set; } = string.Empty;
        [JsonPropertyName("sender_name")]
        public string SenderName { get; set; } = string.Empty;
        [JsonPropertyName("has_attachments")]
        public bool HasAttachments { get; set; }
        [JsonPropertyName("is_read")]
        public bool IsRead { get; set; }
        [JsonPropertyName("is_claimed")]
        public bool IsClaimed { get; set; }
    }

    /// <summary>
    /// Reply to a mail list request, with the badge counts beside the list.
    /// </summary>
    [Serializable]
    public class MailListResponseDto
    {
        [JsonPropertyName("unread_count")]
        public int UnreadCount { get; set; }
        [JsonPropertyName("unclaimed_attachment_count")]
        public int UnclaimedAttachmentCount { get; set; }
        [JsonPropertyName("mails")]
        public List<MailSummaryDto> Mails { get; set; } = new();
    }

    [Serializable]
    public class MailMarkReadResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }
        [JsonPropertyName("mail_uid")]
        public string MailUid { get; set; } = string.Empty;
        [JsonPropertyName("unread_count")]
        public int UnreadCount { get; set; }
        [JsonPropertyName("unclaimed_attachment_count")]
        public int UnclaimedAttachmentCount { get; set; }
    }
}
