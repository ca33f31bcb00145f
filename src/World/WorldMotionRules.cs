/*
 * Movement speeds, eight-way heading codes with their unit offsets, and straight-line stepping
 * toward a target, with Y up.
 */
namespace Lordemex.SharedLogic.World;

public static class WorldMotionRules
{
    public const int WorldUnitsPerGrid = 20;
    public const int FramesPerSecond = 60;
    /// <summary>
    /// sqrt(22) × 30 ≈ 140.7 units per second.
    /// </summary>
    public static readonly double OfficialWalkSpeedPxPerSec =
        Math.Sqrt(22.0) * (FramesPerSecond / 2.0);

    public const int PlayerMoveSpeed = 5;

    /// <summary>
    /// Dashing doubles speed, except on a forced route.
    /// </summary>
    public static double Speed(bool dash, bool forcedRoute) =>
        OfficialWalkSpeedPxPerSec * (dash && !forcedRoute ? 2.0 : 1.0);

    /// <summary>
    /// Example: moveSpeed 5 gives 32 × 1.5 / 256 × 20 × 60 = 225 units per second.
    /// </summary>
    public static double Speed(int moveSpeed) =>
        Math.Pow(2.0, moveSpeed) * 1.5 / 256.0 * WorldUnitsPerGrid * FramesPerSecond;

    // 八方向朝向编号。Y 轴向上。
    public static int Heading(double dx, double dy)
    {
        int raw = (int)Math.Round(Math.Atan2(dy, dx) / (Math.PI / 4.0));
        // Adding 8 wraps negative sectors: -45° rounds to -1, becomes 7, and maps to heading 9.
        int group = (raw + 8) % 8;
        return group switch { 0 => 6, 1 => 3, 2 => 2, 3 => 1, 4 => 4, 5 => 7, 6 => 8, _ => 9 };
    }

    /// <summary>位置从起点达到终点：到达步长后正好等于目标。</summary>
    public static void AdvanceAxis(ref double x, ref double y, double targetX, double targetY, double step)
    {
        double dx = targetX - x, dy = targetY - y;
        double distance = Math.Sqrt(dx * dx + dy * dy);
        // Snaps when within one step, so it never overshoots and never divides by a near-zero
        // distance.
        if (distance <= step || distance <= 1e-9) { x = targetX; y = targetY; return; }
        double scale = step / distance;
        x += dx * scale;
        y += dy * scale;
    }

    /// <summary>
    /// Any code not listed, including 9, falls back to (1, -1).
    /// </summary>
    public static (int Dx, int Dy) Offset(int heading) => heading switch
    {
        1 => (-1, 1), 2 => (0, 1), 3 => (1, 1), 4 => (-1, 0),
        6 => (1, 0), 7 => (-1, -1), 8 => (0, -1), _ => (1, -1),
    };
}
