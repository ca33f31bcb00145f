namespace Lordemex.SharedLogic.World;

/// <summary>
/// Converts the uniform 20-unit official coordinate space into the client's
/// internal maze grid. Official Y increases upward; the native client's maze
/// Y increases downward.
/// </summary>
public static class OfficialMapCoordinates
{
    public const int CellSize = 20;

    /// <summary>
    /// Flips Y between the two spaces. For example, a 400-pixel-high map has 20 rows, so y=0
    /// becomes 19 and y=19 becomes 0.
    /// </summary>
    public static (int X, int Y) ToInternalGrid(int mapPixelHeight, int x, int y) =>
        (x, mapPixelHeight / CellSize - y - 1);

    /// <summary>
    /// Uses the same formula because the flip undoes itself.
    /// </summary>
    public static (int X, int Y) ToOfficialGrid(int mapPixelHeight, int x, int y) =>
        (x, mapPixelHeight / CellSize - y - 1);
}
