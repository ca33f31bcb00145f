/*
 * Event tab entry with a gameplay id, a title and a schedule hint; MaxStages defaults to 21, the
 * same as TotalStages in the race state.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>事件 Tab 列表项。</summary>
    public sealed class TimedRaceEventTabDto
    {
        public string GameplayId { get; set; } = string.Empty;

        public string TitleZh { get; set; } = string.Empty;

        public string ScheduleHintZh { get; set; } = string.Empty;

        public int MaxStages { get; set; } = 21;
    }
}
