namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>Battle narrative tactics mark kind.</summary>
public enum BattleTacticsMarkKind
{
    Focus,
    Seal,
    Protect,
    Warning,
}

/// <summary>Battle narrative calculated intent severity.</summary>
public enum BattleIntentSeverity
{
    Normal,
    Warning,
    Danger,
    Support,
}

/// <summary>Battle settlement status raw values.</summary>
public static class BattleSettlementStatus
{
    /// <summary>
    /// Sent as raw ints, so these values must stay identical on client and server.
    /// </summary>
    public const int None = 0;
    public const int PendingAck = 1;
    public const int PendingRevive = 2;
    public const int Completed = 3;
}

/// <summary>Battle narrative rule wire message identifier.</summary>
public static class BattleNarrativeRuleMessageTypes
{
    /// <summary>
    /// Both sides must spell this identifier exactly the same way, or the banner push goes
    /// unmatched.
    /// </summary>
    public const string RuleBannerPush = "battle.rule_banner_push";
}
