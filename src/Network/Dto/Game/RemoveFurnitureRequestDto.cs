/*
 * Furniture removal request that picks the piece by index, which defaults to 0.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class RemoveFurnitureRequestDto
{
    public int Index { get; set; }
}
