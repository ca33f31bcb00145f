/*
 * One leaderboard row: rank, player and event names, score, cleared stages and elapsed time as
 * text; IsSelf flags the row as the player's own.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// 闯关排行榜行。
    /// </summary>
    public sealed class TimedRaceLeaderboardRowDto
    {
        public int Rank { get; set; }

        public string PlayerNameZh { get; set; } = string.Empty;

        public string EventTitleZh { get; set; } = string.Empty;

        public int ScorePoints { get; set; }

        public int ClearedStages { get; set; }

        public string ElapsedTextZh { get; set; } = string.Empty;

        public bool IsSelf { get; set; }
    }
}
