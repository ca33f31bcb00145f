namespace Lordemex.SharedLogic.Presentation;

/// <summary>How a client snapshot is applied.</summary>
public enum Pan09SnapshotApplyMode
{
    /// <summary>
    /// Rejected is zero, so an unset mode counts as rejected.
    /// </summary>
    Rejected = 0,
    LegacyPartial = 1,
    FullAtomic = 2,
}

/// <summary>Reason a client snapshot was rejected without touching battle state.</summary>
public enum Pan09SnapshotRejectReason
{
    /// <summary>
    /// None means not rejected, and every other value leaves battle state untouched.
    /// </summary>
    None = 0,
    NullSnapshot = 1,
    NullCollectionInFullSnapshot = 2,
    NullBattleEnvInFullSnapshot = 3,
    CrossBattleMismatch = 4,
    /// <summary>
    /// Stale covers sequences older than the last applied one, Duplicate covers an equal one, and
    /// Invalid covers sequences that are unusable in themselves.
    /// </summary>
    InvalidSequence = 5,
    StaleSequence = 6,
    DuplicateSequence = 7,
}
