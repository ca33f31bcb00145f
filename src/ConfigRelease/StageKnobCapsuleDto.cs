namespace Lordemex.SharedLogic.ConfigRelease;

/// <summary>
/// 关卡旋钮胶囊式 DTO：旋钮键、中文展示文案、格式化后的数值、铁律锁标记与可选单位。
/// </summary>
public sealed record StageKnobCapsuleDto(
    string KnobKey,
    string DisplayTextZh,
    string FormattedValueZh,
    bool IronLawLocked = false,
    string? UnitZh = null);
