namespace Lordemex.SharedLogic.Network.Dto.Quest;

/// <summary>NPC-hovering quest marker tiers.</summary>
public enum NpcQuestMarkerTier
{
    /// <summary>No quest interaction with this NPC; no marker rendered.</summary>
    None = 0,

    /// <summary>A quest from this NPC is currently accepted and not yet ready to submit. Rendered grey/transparent.</summary>
    InProgressGrayQuestion = 1,

    /// <summary>A side (non-spine) quest is available to accept from this NPC. Yellow.</summary>
    SideAvailableYellowExclaim = 2,

    /// <summary>A quest from this NPC is accepted AND all its objectives are met and rewards are unclaimed. Yellow.</summary>
    SideTurnInYellowQuestion = 3,

    /// <summary>The current head of the main (spine) quest chain is available to accept from this NPC. Gold.</summary>
    MainAvailableGoldExclaim = 4,

    /// <summary>A quest on the main (spine) chain is accepted AND its objectives are met and its rewards are unclaimed. Gold.</summary>
    MainTurnInGoldQuestion = 5,
}
