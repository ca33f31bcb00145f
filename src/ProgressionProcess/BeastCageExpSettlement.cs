/*
 * Holds one immutable settlement result: the requested, granted and truncated experience deltas,
 * the cap flag and a summary string.
 */
namespace Lordemex.SharedLogic.ProgressionProcess;

/// <summary>
/// As a positional record, equality compares all ten components by value.
/// </summary>
public sealed record BeastCageExpSettlement(
    int PetLevel,
    long UpgradeExpRequirement,
    long HardCap30PctExp,
    long PreviousCageExpAtLevel,
    long RequestedExpDelta,
    long GrantedExpDelta,
    long TruncatedExpDelta,
    long NewCageExpAtLevel,
    bool IsHardCapped,
    string SummaryZh);
