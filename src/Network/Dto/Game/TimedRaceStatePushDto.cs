/*
 * State of a timed stage race. It tracks progress as cleared and total stages with a completion
 * percentage, the score, and the countdown both as remaining seconds and as an absolute expiry. It
 * also holds chest wave counts, hint texts, event tabs and the leaderboard. Its defaults describe
 * a race not yet running: 21 stages, 3600 seconds and 3 chest waves.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// 门派闯关镖队界面与战场限时 HUD 共用。
    /// </summary>
    public sealed class TimedRaceStatePushDto
    {
        public string GameplayId { get; set; } = "gp.event.menpai_chuangguan";

        /// <summary>闯关处于进行中。</summary>
        public bool Active { get; set; }

        /// <summary>是否自动打开 HUD。</summary>
        public bool AutoOpenHud { get; set; }

        public string TitleZh { get; set; } = "二十一门派闯关";

        public string PhaseTitleZh { get; set; } = "未开赛";

        public int ClearedStages { get; set; }

        public int TotalStages { get; set; } = 21;

        public double CompletionPct { get; set; }

        public int ScorePoints { get; set; }

        public int RemainingSeconds { get; set; }

        public int TotalSeconds { get; set; } = 3600;

        /// <summary>
        /// Unix epoch time in milliseconds, a different unit from the second-based fields; the
        /// default total of 3600 seconds equals 3,600,000 ms.
        /// </summary>
        public long ExpiresAtUnixMs { get; set; }

        public string NextTargetHintZh { get; set; } = string.Empty;

        public int SpawnedChestWaves { get; set; }

        public int TotalChestWaves { get; set; } = 3;

        public string WheelTriggerHintZh { get; set; } = string.Empty;

        /// <summary>查询/动作提示文案。</summary>
        public string StatusNoticeZh { get; set; } = string.Empty;

        public List<TimedRaceEventTabDto> Events { get; set; } = new List<TimedRaceEventTabDto>();

        public List<TimedRaceLeaderboardRowDto> Leaderboard { get; set; } = new List<TimedRaceLeaderboardRowDto>();
    }
}
