/*
 * Reply to opening the tower panel, carrying the same tower state type as action replies, which
 * starts empty.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class TowerQueryResponseDto
    {
        public bool Success { get; set; }

        public string MessageZh { get; set; } = string.Empty;

        public TowerStatePushDto State { get; set; } = new TowerStatePushDto();
    }
}
