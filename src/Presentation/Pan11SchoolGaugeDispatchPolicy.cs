namespace Lordemex.SharedLogic.Presentation;

/// <summary>Speedup gate scope carried by legacy/proxy speedup commands.</summary>
public enum Pan11SpeedupScope
{
    /// <summary>
    /// Both is zero, so an unset scope gates unit and effects together.
    /// </summary>
    Both = 0,
    Unit = 1,
    Fx = 2,
}

/// <summary>Derived fallback gauge for a dispatched command.</summary>
public enum Pan11GaugeSource
{
    /// <summary>
    /// The default source is SchoolGaugeOp, and the other two act as derived fallbacks.
    /// </summary>
    SchoolGaugeOp = 0,
    LegacyResourceOp = 1,
    VisualSnapshot = 2,
}

/// <summary>Qualified school-gauge rendering mode.</summary>
public enum Pan11SchoolGaugeMode
{
    /// <summary>
    /// Generic is the zero default, and the JiuLi modes must be opted into explicitly.
    /// </summary>
    Generic = 0,
    JiuLiCombo = 1,
    JiuLiActionCount = 2,
}
