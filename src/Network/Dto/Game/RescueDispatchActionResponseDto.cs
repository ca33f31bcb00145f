/*
 * Reply to a rescue or dispatch action: a success flag, a message and the full rescue-dispatch
 * panel state, which starts empty.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class RescueDispatchActionResponseDto
    {
        public bool Success { get; set; }

        public string MessageZh { get; set; } = string.Empty;

        public RescueDispatchStatePushDto State { get; set; } = new RescueDispatchStatePushDto();
    }
}
