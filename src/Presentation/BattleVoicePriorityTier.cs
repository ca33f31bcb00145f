namespace Lordemex.SharedLogic.Presentation;

/// <summary>Battle SE/Voice priority tier, highest (1) to lowest (3).</summary>
public enum BattleVoicePriorityTier
{
    /// <summary>Boss dialog voice / boss tagged lines.</summary>
    Boss = 1,

    /// <summary>NPC dialog voice.</summary>
    Npc = 2,

    /// <summary>Role skill-call / self-battle-line voice. Lowest tier.</summary>
    Role = 3,
}
