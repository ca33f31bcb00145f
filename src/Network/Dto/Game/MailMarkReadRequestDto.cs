/*
 * Request naming one mail by its string mail_uid, which defaults to an empty string.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

[Serializable]
public class MailMarkReadRequestDto
{
    /// <summary>对应旧服 in_FmailId。</summary>
    [JsonPropertyName("mail_uid")]
    public string MailUid { get; set; } = string.Empty;
}
