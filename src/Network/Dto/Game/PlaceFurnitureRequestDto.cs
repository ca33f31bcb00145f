/*
 * Furniture placement request with item name and position; the layer defaults to the indoor value
 * and the direction to 1.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class PlaceFurnitureRequestDto
{
    public string ItemName { get; set; } = "";
    public int X { get; set; }
    public int Y { get; set; }
    public string Layer { get; set; } = "室内"; // 室内 | 室外
    public int Dir { get; set; } = 1;
}
