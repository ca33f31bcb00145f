namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// 纯逻辑二维地面坐标（double 精度，与 tick 采样一致）。
/// </summary>
public readonly record struct Pan04Point(double X, double Y)
{
    /// <summary>
    /// Linear interpolation from a to b; t is used as given (callers clamp it). For example,
    /// (0,0) to (10,20) at t=0.5 gives (5,10).
    /// </summary>
    public static Pan04Point Lerp(in Pan04Point a, in Pan04Point b, double t)
        => new(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
}
