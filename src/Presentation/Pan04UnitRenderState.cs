namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// 视图可见的单位位置 / 姿态 / 状态结果。
///
/// 视图层消费此契约而不是自行重算
/// <see cref="Pan04UnitPresentation"/> 的内部公式，从而保证：
/// <list type="bullet">
///   <item>入口单位留有本垛绝对基垛锚（<see cref="HomePos"/>）。</item>
///   <item>优先用本地位实际平台立足（<see cref="EffectiveStandingPos"/>）。</item>
///   <item>跳斩跃出（<see cref="PlanarKind"/> == JumpAttack）时，体态视觉由
///     <see cref="HeightOffset"/> / <see cref="Phase"/> = JumpOut 纯视图表达。</item>
///   <item>灵宝飞遁的虚无态由 <see cref="OpacityMultiplier"/>
///     与 <see cref="IsLingBaoActive"/> 暴露，视图层据此降低透明度。</item>
///   <item>灵宝短遁中断时 <see cref="LingBaoAborted"/> = true，
///     视图层可呈现"短遁中断"醒目视觉。</item>
///   <item>徒步跨界隐身由 <see cref="IsHidden"/> 指示。</item>
/// </list>
///
/// 视图层禁止重新计算高度／透明度／抛物线位移；只允许按本结构的数值进行绘制。
/// </summary>
public readonly record struct Pan04UnitRenderState(
    int Unit,
    Pan04Point HomePos,
    Pan04Point EffectiveStandingPos,
    Pan04Point CurrentGroundPos,
    double HeightOffset,
    float OpacityMultiplier,
    bool IsHidden,
    double HorizontalOffsetX,
    Pan04PlanarTrackKind PlanarKind,
    Pan04MotionPhase Phase,
    long PlanarTrackId,
    bool IsLingBaoActive,
    string? LingBaoStage,
    bool LingBaoAborted,
    bool HasAnyVisualOverride
);
