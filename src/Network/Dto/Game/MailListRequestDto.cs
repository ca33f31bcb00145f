using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

[Serializable]
public class MailListRequestDto
{
    /// <summary>
    /// 是否把已过期的邮件一并下发。
    /// 旧服 [game/MailSystem.php:one1] 固定走 SQL 里的 endtime 过滤，
    /// 不区分此值；此标志保留用于后续多端/管理端兼容扩展。
    /// </summary>
    [JsonPropertyName("include_expired")]
    public bool IncludeExpired { get; set; }
}
