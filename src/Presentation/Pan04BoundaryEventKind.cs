namespace Lordemex.SharedLogic.Presentation;

/// <summary>Pan-04 boundary event kinds.</summary>
public enum Pan04BoundaryEventKind
{
    /// <summary>
    /// Values are grouped in decades by motion family, which leaves room to add events within each
    /// family.
    /// </summary>
    LingBaoPreStart = 1,
    LingBaoPreShortAbortEnd = 2,
    LingBaoMainStart = 3,
    LingBaoPostStart = 4,
    LingBaoPostBadge = 5,
    LingBaoEnd = 6,

    JumpAttackImpact = 10,
    JumpAttackReturnStart = 11,
    JumpAttackEnd = 12,

    FlashMoveTeleportToTarget = 20,
    FlashMoveStrikeEnd = 21,
    FlashMoveReturnEnd = 22,

    ForceMoveArrived = 30,
    ForceMoveSettled = 31,
    ForceMoveReturnedHome = 32,

    /// <summary>
    /// Code that classifies events by decade breaks if one is added outside its family's range.
    /// </summary>
    ActionFailShowTip = 40,
    ActionFailEnd = 41,

    /// <summary>
    /// The names the track arbitrator schedules. Each stands for the declared kind of the same
    /// moment, so code that tests the declared name also matches these.
    /// </summary>
    LingBaoStart = LingBaoPreStart,
    LingBaoAborted = LingBaoPreShortAbortEnd,
    LingBaoClosed = LingBaoEnd,
    JumpAttackStrike = JumpAttackImpact,
    JumpAttackBackStart = JumpAttackReturnStart,
    FlashAfterimage = FlashMoveTeleportToTarget,
    FlashBackStart = FlashMoveStrikeEnd,
    FlashEnd = FlashMoveReturnEnd,
    ForceMoveStrike = ForceMoveArrived,
    ForceMoveReturnStart = ForceMoveReturnedHome,
}
