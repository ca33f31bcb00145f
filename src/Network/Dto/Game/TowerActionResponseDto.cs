/*
 * Reply to a tower action: a success flag, a message and the tower panel state, which starts
 * empty.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class TowerActionResponseDto
    {
        public bool Success { get; set; }

        public string MessageZh { get; set; } = string.Empty;

        public TowerStatePushDto State { get; set; } = new TowerStatePushDto();
    }
}
