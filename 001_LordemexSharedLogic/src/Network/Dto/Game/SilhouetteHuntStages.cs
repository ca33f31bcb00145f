/*
 * Account-level silhouette hunt stages are plain string constants, so they travel as text and must
 * match character for character.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 剪影围猎账号级阶段字符串（与服务端 SilhouetteHuntService.Stages 同值）。
/// </summary>
public static class SilhouetteHuntStages
{
    public const string None = "none";
    public const string ClueHunt = "clue_hunt";
    public const string BossSpawned = "boss_spawned";
    public const string AwaitingLedger = "awaiting_ledger";
    public const string Completed = "completed";
    public const string Expired = "expired";
    public const string Burned = "burned";
}
