/*
 * Query reply carrying the same timed race state type as action replies, which starts empty.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class TimedRaceQueryResponseDto
    {
        public bool Success { get; set; }

        public string MessageZh { get; set; } = string.Empty;

        public TimedRaceStatePushDto State { get; set; } = new TimedRaceStatePushDto();
    }
}
