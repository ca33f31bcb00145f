/*
 * Carries the day/night cycle state: the current shichen index, a night flag, an epoch-millisecond
 * anchor, and the cycle's timing and day range.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class DayNightSyncDto
    {
        public int ShichenIdx { get; set; }
        public bool IsNight { get; set; }
        public long AnchorEpochMs { get; set; }
        public int ShichenSeconds { get; set; }
        public int CycleSeconds { get; set; }
        public int DayStartIdx { get; set; }
        public int DayEndIdx { get; set; }
    }
}
