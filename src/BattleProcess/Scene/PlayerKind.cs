/*
 * Lists player categories as an int enum with explicit values zero through five.
 */
namespace Lordemex.SharedLogic.BattleProcess.Scene;

/// <summary>
/// 播放器类别。
/// </summary>
public enum PlayerKind
{
    Animation = 0,
    Sound = 1,
    Effect = 2,
    FloatText = 3,
    StatusIcon = 4,
    Resource = 5
}
