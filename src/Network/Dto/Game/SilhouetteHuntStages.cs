namespace Lordemex.SharedLogic.Network.Dto.Game;

// Raw stage strings mirror the server storage/persistence contract and must remain unchanged.

/// <summary>Silhouette Hunt stage identifiers.</summary>
public static class SilhouetteHuntStages
{
    /// <summary>
    /// These strings are persisted, so renaming one strands records already saved in that stage.
    /// </summary>
    public const string None = "none";
    public const string ClueHunt = "clue_hunt";
    public const string BossSpawned = "boss_spawned";
    public const string AwaitingLedger = "awaiting_ledger";
    public const string Completed = "completed";
    public const string Expired = "expired";
    public const string Burned = "burned";
}
