/*
 * Body-motion phases and planar track kinds; Idle and None are the zero defaults, and the phase
 * names group by the four track kinds.
 */
namespace Lordemex.SharedLogic.Presentation;

/// <summary>Pan-04 body-motion phase.</summary>
public enum Pan04MotionPhase
{
    Idle,
    JumpOut,
    JumpHold,
    JumpBack,
    FlashHide,
    FlashStrike,
    FlashBackHide,
    ForceMoveOut,
    ForceMoveReturn,
    ActionFailEvade,
    Completed,
}

/// <summary>Whole-body planar track kind.</summary>
public enum Pan04PlanarTrackKind
{
    None,
    JumpAttack,
    FlashMove,
    ForceMove,
    ActionFail,
}
