/*
 * Push payload carrying one announcement. It defaults to a new AnnouncementDto instead of null
 * when omitted.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Notice
{
    [Serializable]
    public class AnnouncementPushedDto
    {
        [JsonPropertyName("announcement")]
        public AnnouncementDto Announcement { get; set; } = new();
    }
}
