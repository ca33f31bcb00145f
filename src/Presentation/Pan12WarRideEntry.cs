/*
 * Immutable records describing a unit's mount state, ride identifiers and asset, with equality
 * comparing every field by value.
 */
#nullable enable
namespace Lordemex.SharedLogic.Presentation;

public sealed record Pan12WarRideEntry(
    int Unit,
    bool IsMounted,
    bool MountRequested,
    bool IsDegradedFallback,
    string? MountKey,
    int RideId,
    int RideDesc,
    float OffsetY,
    string? AssetId,
    bool Reversible,
    string? FallbackReason);

/// <summary>
/// As a readonly record struct, each update result is copied by value, and its Entry is nullable.
/// </summary>
public readonly record struct Pan12WarRideUpdateResult(
    bool Accepted,
    bool Changed,
    bool RestoredToFoot,
    bool DegradedFallback,
    Pan12WarRideEntry? Entry);
