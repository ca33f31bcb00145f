/*
 * Immutable 2D point with straight-line distance to another point and a check that neither
 * coordinate is NaN or infinite.
 */
using System;

namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// 二维点（X, Y）。
/// </summary>
public readonly record struct Pan10Point(float X, float Y)
{
    public float DistanceTo(in Pan10Point other)
    {
        var dx = other.X - X;
        var dy = other.Y - Y;
        return MathF.Sqrt(dx * dx + dy * dy);
    }

    public bool IsFinite => float.IsFinite(X) && float.IsFinite(Y);
}
