/*
 * Escort action reply with a success flag, a message and the escort state, which starts as an
 * empty state object.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class EscortActionResponseDto
    {
        public bool Success { get; set; }

        public string MessageZh { get; set; } = string.Empty;

        public EscortStatePushDto State { get; set; } = new EscortStatePushDto();
    }
}
