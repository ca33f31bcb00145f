/*
 * Lists active announcements. The list starts empty, so an omitted field yields no announcements
 * rather than null.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Notice
{
    [Serializable]
    public class ActiveAnnouncementsResponseDto
    {
        [JsonPropertyName("announcements")]
        public List<AnnouncementDto> Announcements { get; set; } = [];
    }
}
