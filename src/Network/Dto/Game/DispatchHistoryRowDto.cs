/*
 * One recent-dispatch history row: display texts for time, gameplay, partner and rewards, plus a
 * ring count that defaults to zero.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class DispatchHistoryRowDto
    {
        public string TimeTextZh { get; set; } = string.Empty;

        public string GameplayTitleZh { get; set; } = string.Empty;

        public string PartnerNameZh { get; set; } = string.Empty;

        public string RewardSummaryZh { get; set; } = string.Empty;

        public int RingCount { get; set; }
    }
}
