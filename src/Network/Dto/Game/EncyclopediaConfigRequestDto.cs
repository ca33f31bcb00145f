/*
 * Request with no fields; it serializes as an empty JSON object.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class EncyclopediaConfigRequestDto
{
}
