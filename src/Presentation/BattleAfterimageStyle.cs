namespace Lordemex.SharedLogic.Presentation;

/// <summary>Battle afterimage visual style families.</summary>
public enum BattleAfterimageStyle
{
    /// <summary>
    /// Implicit values from zero, so add new styles at the end.
    /// </summary>
    Dash,
    Flash,
    MultiHit,
}
