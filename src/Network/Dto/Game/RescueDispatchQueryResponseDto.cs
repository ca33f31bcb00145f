/*
 * Reply to opening the rescue-dispatch panel. It carries the same panel state type as action
 * replies, and that state starts empty.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class RescueDispatchQueryResponseDto
    {
        public bool Success { get; set; }

        public string MessageZh { get; set; } = string.Empty;

        public RescueDispatchStatePushDto State { get; set; } = new RescueDispatchStatePushDto();
    }
}
