/*
 * Both types are immutable positional records that only hold check outcomes; record equality
 * compares ChargedHumanAccountIds by list reference, not by its contents.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.CoopRaidProcess;

public sealed record EqualMeritCheckResult(
    bool Passed,
    int RequiredMeritPerHuman,
    IReadOnlyList<long> ChargedHumanAccountIds,
    long? RejectedBossCarryAccountId,
    string MessageZh);

public sealed record DualBossKillCheckResult(
    bool IsBothDefeatedInWindow,
    bool FirstHalfArmed,
    bool WindowExpiredAndRespawned,
    double DeltaSeconds,
    string BannerMessageZh);
