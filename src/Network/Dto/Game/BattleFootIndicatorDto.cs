namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>Battle foot-indicator camp.</summary>
public enum BattleFootIndicatorCamp
{
    /// <summary>
    /// Member order sets the implicit values Ally 0 and Enemy 1, so adding a camp belongs at the
    /// end.
    /// </summary>
    Ally,
    Enemy,
}

/// <summary>Exclusion policy for battle foot indicators.</summary>
public enum BattleFootExclusionPolicy
{
    ExclusivePerCamp,
    ExclusiveGlobal,
    MultiUnit,
}

/// <summary>Current battle HUD visibility phase.</summary>
public enum BattleHudVisibilityPhase
{
    CommandSelection,
    ActionPlayback,
    Hidden,
}
