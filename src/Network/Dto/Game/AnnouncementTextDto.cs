namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 运行期原始公告文本请求。
/// </summary>
public sealed class AnnouncementTextRequestDto
{
}

/// <summary>
/// 运行期原始公告文本响应。
/// </summary>
public sealed class AnnouncementTextResponseDto
{
    /// <summary>
    /// Never null after construction; an empty string is the default when nothing is assigned.
    /// </summary>
    public string Text { get; set; } = string.Empty;
}
