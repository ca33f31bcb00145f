using System.Collections.Generic;

namespace Lordemex.SharedLogic.CoopRaidProcess;

/// <summary>
/// 账号奖励领取发放成功回执。
/// </summary>
public sealed record WorldBossAccountRewardClaimSummary(
    string ClaimId,
    string SessionId,
    string AccountId,
    int Rank,
    WorldBossRewardTier Tier,
    string TierDisplayName,
    string RewardTableId,
    bool IsFinalBlowBonusIncluded,
    long TotalEffectiveDamage,
    long GrantedReserveSilver,
    long GrantedExpCharacter,
    long GrantedExpPet,
    long GrantedGuildContrib,
    IReadOnlyDictionary<int, int> GrantedItems,
    IReadOnlyList<string> EconomyLedgerTransactionIds,
    bool WasIdempotentReplay);
