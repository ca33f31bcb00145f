/*
 * Request carrying a dispatch action; unless set, it targets gameplay "gp.daily.shimen", names no
 * substitute role and asks for one ring.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class DispatchActionRequestDto
    {
        /// <summary>cancel_patrol | start_caravan | start_note_settle | sweep</summary>
        public string Action { get; set; } = string.Empty;

        public string GameplayId { get; set; } = "gp.daily.shimen";

        public string SubstituteRoleId { get; set; } = string.Empty;

        public int RingCount { get; set; } = 1;
    }
}
