/*
 * Announcement text exchange: an empty request type and a response whose text defaults to empty.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class AnnouncementTextRequestDto;

public sealed class AnnouncementTextResponseDto
{
    public string Text { get; set; } = string.Empty;
}
