/*
 * Lists render channels as an int enum with explicit values zero through four.
 */
namespace Lordemex.SharedLogic.BattleProcess.Visual;

/// <summary>
/// 渲染通道。
/// </summary>
public enum RenderChannel
{
    Animation = 0,
    Sound = 1,
    Effect = 2,
    FloatText = 3,
    Resource = 4
}
