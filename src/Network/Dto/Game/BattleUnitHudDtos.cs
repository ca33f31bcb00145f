/*
 * Immutable records holding one unit's optional HUD indicator states and the outcome of a HUD
 * update, including a shared result for updates that changed nothing.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed record BattleUnitHudIndicators(
    int Unit,
    BattleTacticsMarkState? TacticsMark,
    BattleIntentTelegraphState? IntentTelegraph,
    BattleFootIndicatorState? FootIndicator)
{
    /// <summary>True when no last-displayed field currently has a value.</summary>
    public bool IsEmpty =>
        TacticsMark is null && IntentTelegraph is null && FootIndicator is null;
}

public sealed record BattleHudChangeResult(
    IReadOnlyList<int> AffectedUnits,
    bool Changed)
{
    /// <summary>
    /// One shared instance for the no-change case, with an empty unit list and Changed false.
    /// </summary>
    public static readonly BattleHudChangeResult NoChange = new(Array.Empty<int>(), false);
}
