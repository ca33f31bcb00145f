namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// Pan10 位移关键帧。
/// </summary>
/// <param name="Tick">相对本行为起跑起点的 **Tick（1/60 s）**。</param>
/// <param name="X">Pan10 世界坐标 X（像素坐标系）。</param>
/// <param name="Y">Pan10 世界坐标 Y（像素坐标系）。</param>
public readonly record struct Pan10MoveKeyframe(int Tick, float X, float Y);
