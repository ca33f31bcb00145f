/*
 * Race query request; GameplayId is nullable, so the event can be left unspecified.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class TimedRaceQueryRequestDto
    {
        public string? GameplayId { get; set; }
    }
}
