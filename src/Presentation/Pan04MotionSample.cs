namespace Lordemex.SharedLogic.Presentation
{
    // Pan04 纯表现层位移采样结果容器（不进入正式数组/事件/结算）
    public readonly record struct Pan04MotionSample(
        double GroundX,
        double GroundY,
        double HeightOffset,
        float OpacityMultiplier,
        bool IsHidden,
        double HorizontalOffsetX,
        Pan04MotionPhase Phase,
        bool IsCompleted
    );
}
