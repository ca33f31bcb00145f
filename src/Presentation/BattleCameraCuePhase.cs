namespace Lordemex.SharedLogic.Presentation;

/// <summary>Battle camera cue lifecycle phases.</summary>
public enum BattleCameraCuePhase
{
    /// <summary>
    /// Idle comes first and is therefore the default value of the enum.
    /// </summary>
    Idle,
    Active,
    Returning,
}
