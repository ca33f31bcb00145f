/*
 * Per-floor node for the tower view, with cleared and first-clear flags, an elite marker, a label
 * and reward preview text.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>单层节点。</summary>
    public sealed class TowerFloorNodeDto
    {
        public int Floor { get; set; }

        public bool IsEliteFiveFloor { get; set; }

        public bool IsCleared { get; set; }

        /// <summary>首通奖励已领。</summary>
        public bool IsFirstClearClaimed { get; set; }

        public string LabelZh { get; set; } = string.Empty;

        public string RewardPreviewZh { get; set; } = string.Empty;
    }
}
