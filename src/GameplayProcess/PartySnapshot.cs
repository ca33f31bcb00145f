/*
 * Holds immutable record snapshots for party, battle, decay-multiplier and pre-deducted ticket
 * data used in gameplay processing. Only the party record has construction logic: its factory
 * normalizes level, membership and active count before building the snapshot. The decay record
 * exposes one shared neutral instance.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.GameplayProcess;

/// <summary>
/// Gameplay 这一侧用到的最小队伍结构（Leader / 成员 / 等级 / 人数）。
/// </summary>
public sealed record PartySnapshot(
    long LeaderId,
    IReadOnlyList<long> MemberIds,
    int AvgLv,
    int MinLv = 0,
    int MaxLv = 0,
    int ActivePartyCount = 0)
{
    /// <summary>
    /// 由单人或队伍构建快照：等级缺省（&lt;=0）取 69，并限制在 1..175；
    /// 没有成员时只含队长；在线人数不小于成员数。
    /// </summary>
    public static PartySnapshot CreateSingleOrParty(
        long leaderAccountId,
        int level,
        IReadOnlyList<long>? memberIds = null,
        int? activePartyCount = null)
    {
        // Non-positive levels default to 69, then clamp, so 0 gives 69, 200 gives 175 and 50 stays
        // 50.
        int lv = Math.Clamp(level <= 0 ? 69 : level, 1, 175);
        // A supplied list is kept as given, so the leader is not added if missing.
        IReadOnlyList<long> members = memberIds == null || memberIds.Count <= 0
            ? new[] { leaderAccountId }
            : memberIds;
        // A smaller count is raised to the member count: three members with 1 give 3, null gives
        // 3, 5 gives 5.
        int active = Math.Max(activePartyCount ?? members.Count, members.Count);
        // With only one level known, average, minimum and maximum all take it.
        return new PartySnapshot(leaderAccountId, members, lv, lv, lv, active);
    }
}

/// <summary>
/// GameplayProcess 的单场战斗快照。
/// </summary>
/// <param name="KilledArchetypeIds">击杀敌方对应的「敌种类型」集合。</param>
public sealed record GameplayBattleSnapshot(
    string BattleId,
    string EncounterId,
    bool IsVictory,
    bool IsWipe,
    int TurnCount,
    IReadOnlyList<string> KilledArchetypeIds,
    int SurvivedProtectedUnitCount = 0,
    int ActiveGodBeastRebirthTier = 0,
    IReadOnlyList<string>? BonusTags = null);

/// <summary>
/// 衰减（Decay）倍率的只读快照，只保留 Gameplay 侧需要的字段。
/// </summary>
public sealed record GameplayDecayMultipliers(
    double Silver,
    double Item,
    double Exp,
    bool MeritOk,
    Lordemex.SharedLogic.Interoperability.DoublePointIsolationMask? IsolationMask = null)
{
    /// <summary>
    /// A single instance is returned on every access, with multipliers of 1.0 and merit allowed.
    /// </summary>
    public static GameplayDecayMultipliers Full { get; } = new(1.0, 1.0, 1.0, true, Lordemex.SharedLogic.Interoperability.DoublePointIsolationMask.Default);
}

/// <summary>
/// 战前门票预扣的只读快照 / 记录。
/// </summary>
public sealed record PreDeductedTicketSnapshot(
    string StageId,
    long CostMerit,
    long CostSilver,
    int? CostItemTemplateId,
    int CostItemCount,
    IReadOnlyList<long> ChargedAccountIds,
    bool Refunded = false);
