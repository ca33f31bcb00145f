namespace Lordemex.SharedLogic.Presentation;

/// <summary>Cue tone: blue MP, wound, alert or neutral gray.</summary>
public enum Pan06CueTone
{
    /// <summary>Blue MP.</summary>
    MpBlue,

    /// <summary>MaxHP wound.</summary>
    MaxHpWound,

    /// <summary>Alert / red.</summary>
    Alert,

    /// <summary>Neutral gray.</summary>
    Neutral,
}

/// <summary>Cue category.</summary>
public enum Pan06CueCategory
{
    /// <summary>Fallback when no populated category resolves.</summary>
    Neutral,

    /// <summary>MP / PP change (blue).</summary>
    MpChange,

    /// <summary>SP change (orange / red).</summary>
    SpChange,

    /// <summary>Wound / MaxHP restraint.</summary>
    WoundCap,

    /// <summary>Restraint.</summary>
    Restraint,

    /// <summary>Stunt.</summary>
    Stunt,

    /// <summary>Phase transition.</summary>
    PhaseTransition,

    /// <summary>Alert.</summary>
    Alert,
}
