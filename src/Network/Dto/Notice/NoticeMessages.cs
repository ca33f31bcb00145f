/*
 * Serializable announcement DTOs: a response listing the currently active announcements, and a
 * push message carrying a single announcement.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Notice;

namespace Lordemex.SharedLogic.Network.Dto.Notice;

/// <summary>
/// 当前有效公告响应 DTO
/// </summary>
[Serializable]
public class ActiveAnnouncementsResponseDto
{
    [JsonPropertyName("announcements")]
    public List<AnnouncementDto> Announcements { get; set; } = new();
}

/// <summary>
/// 公告推送 DTO
/// </summary>
[Serializable]
public class AnnouncementPushedDto
{
    /// <summary>
    /// Starts as a new AnnouncementDto, so it is non-null even when the JSON leaves out
    /// "announcement".
    /// </summary>
    [JsonPropertyName("announcement")]
    public AnnouncementDto Announcement { get; set; } = new();
}
