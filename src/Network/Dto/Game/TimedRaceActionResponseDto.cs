/*
 * Reply to starting or stopping a timed race: a success flag, a message and the race state, which
 * starts empty.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class TimedRaceActionResponseDto
    {
        public bool Success { get; set; }

        public string MessageZh { get; set; } = string.Empty;

        public TimedRaceStatePushDto State { get; set; } = new TimedRaceStatePushDto();
    }
}
