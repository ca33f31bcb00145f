using System;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 战斗链接线的几何计算。
/// 
/// 这是纯计算逻辑，不依赖 Unity。调用方传入双方单位的显示坐标，
/// 内部加上各自的身体锚点 Y 偏移后，求出线段的起点、终点、中点、长度与旋转角度。
/// 
/// 坐标系：Y 轴向上（Unity 约定）。
/// 支持调用方显式注入 sourceAnchorOffsetY / targetAnchorOffsetY 以调整线段起点/终点的 Y 位置。
/// </summary>
public readonly record struct BattleLinkGeometry(
    float StartX, float StartY,
    float EndX, float EndY,
    float MidX, float MidY,
    float Length,
    float AngleRadians,
    float AngleDegrees,
    bool IsValid)
{
    /// <summary>
    /// 身体锚点在 Y 方向上的默认偏移，叠加到线段起点/终点的 Y 坐标上。
    /// </summary>
    public const float DefaultBodyAnchorOffsetY = -42f;

    /// <summary>
    /// 线段长度过短时判定为无效（例如双方坐标落在同一个点上，此时角度无意义）。
    /// </summary>
    private const float MinValidLength = 1e-3f;

    /// <summary>
    /// Explicitly binds the positional parameter to an init property; the value is whatever Compute
    /// passed.
    /// </summary>
    public bool IsValid { get; init; } = IsValid;

    /// <summary>
    /// 由双方显示坐标计算链接线的几何参数。
    /// </summary>
    /// <param name="sourceX">源单位显示 X</param>
    /// <param name="sourceY">源单位显示 Y</param>
    /// <param name="targetX">目标单位显示 X</param>
    /// <param name="targetY">目标单位显示 Y</param>
    /// <param name="sourceAnchorOffsetY">源身体锚点 Y 偏移；默认为 <see cref="DefaultBodyAnchorOffsetY"/></param>
    /// <param name="targetAnchorOffsetY">目标身体锚点 Y 偏移；同上</param>
    public static BattleLinkGeometry Compute(
        float sourceX, float sourceY,
        float targetX, float targetY,
        float sourceAnchorOffsetY = DefaultBodyAnchorOffsetY,
        float targetAnchorOffsetY = DefaultBodyAnchorOffsetY)
    {
        // X 坐标原样使用，Y 坐标加上各自的身体锚点偏移。
        float startX = sourceX;
        // Offsets apply to Y only; with the default -42, a unit at Y=100 anchors the line at Y=58.
        float startY = sourceY + sourceAnchorOffsetY;
        float endX = targetX;
        float endY = targetY + targetAnchorOffsetY;

        float dx = endX - startX;
        float dy = endY - startY;
        // 不做分辨率换算，直接在传入坐标系内计算长度。
        float length = MathF.Sqrt(dx * dx + dy * dy);
        // Below 0.001 units, or when a coordinate is NaN or infinite, the line is marked invalid
        // and the angle is meaningless.
        bool isValid = float.IsFinite(length) && length >= MinValidLength;

        // 线段按角度旋转 (cos(angle), sin(angle))；角度为 0 表示水平向右。
        float radians = isValid ? MathF.Atan2(dy, dx) : 0f;
        // Atan2 returns values in -π..π, so degrees fall in -180..180; for example dx=0, dy=10
        // gives 90.
        float degrees = radians * (180f / MathF.PI);

        // Start, end and midpoint are returned even when invalid; only Length and the angles are
        // zeroed.
        return new BattleLinkGeometry(
            StartX: startX,
            StartY: startY,
            EndX: endX,
            EndY: endY,
            MidX: (startX + endX) * 0.5f,
            MidY: (startY + endY) * 0.5f,
            Length: isValid ? length : 0f,
            AngleRadians: radians,
            AngleDegrees: degrees,
            IsValid: isValid);
    }
}
