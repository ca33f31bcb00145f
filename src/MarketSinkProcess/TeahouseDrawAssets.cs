/*
 * Defines two immutable result records, one for a teahouse buff draw evaluation and one for hero
 * stats scaled to a reference player level.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>
    /// Both error fields default to null when they are omitted.
    /// </summary>
    public sealed record TeahouseDrawEvaluationResult(
        bool IsAllowed,
        long SilverCost,
        string BuffId,
        string BuffNameZh,
        ChamberBuffRarityTier RarityTier,
        int DurationHours,
        string StatKey,
        double StatDelta,
        double RollValue,
        string? ErrorCode = null,
        string? ErrorMessage = null);

    /// <summary>
    /// Scaled max HP is a long, while attack, defense and speed are ints.
    /// </summary>
    public sealed record SixthManHeroStatResult(
        string HeroTemplateId, 
        string HeroNameZh, 
        int ReferencePlayerLevel, 
        double AppliedScalingRatio, 
        long ScaledMaxHp, 
        int ScaledAttack, 
        int ScaledDefense, 
        int ScaledSpeed);
}
