/*
 * One gameplay entry that may be swept. It holds the id and title, the turn limit for the crush
 * badge and the best turn count, and whether the rule allows a sweep. It also holds display texts
 * for decay, badge status, the block reason and the reward estimate.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class SweepGameplayTargetDto
    {
        public string GameplayId { get; set; } = string.Empty;

        public string TitleZh { get; set; } = string.Empty;

        /// <summary>日常 | 闯关 | 坐骑</summary>
        public string CategoryLabelZh { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to 3 turns, the same limit the default dispatch banner names for the crush
        /// badge.
        /// </summary>
        public int CrushMaxTurns { get; set; } = 3;

        public int BestTurnCount { get; set; }

        public bool HasCrushBadge { get; set; }

        public bool SweepAllowedByRule { get; set; }

        public string B11DecaySummaryZh { get; set; } = string.Empty;

        public string BadgeStatusZh { get; set; } = string.Empty;

        public string BlockReasonZh { get; set; } = string.Empty;

        public string EstimatedRewardZh { get; set; } = string.Empty;
    }
}
