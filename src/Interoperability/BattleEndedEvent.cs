/*
 * Records one finished battle's outcome as an immutable domain event: who fought, whether they
 * won, wiped or escaped, and which units were killed or captured. Every optional field defaults to
 * null, zero or false, so callers can set only the facts they have.
 */
namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 中文说明：结算钩子事件
/// 【核心机制】：战斗合法结束时抛出此事件，包含击杀记录与存活状态，解耦战斗与任务逻辑。
/// 【单一真源】：补充“击杀的原型ID数组” (KilledArchetypeIds) 与“活着的保护目标数” 
/// (SurvivedProtectedUnitCount)，以便 Master 的动态追踪判定引擎能够无 UUID 污染地执行断言。
/// </summary>
public sealed record BattleEndedEvent(
    string BattleId,
    long AccountId,
    string EncounterId,
    bool IsVictory,
    bool IsWipe,
    int TurnCount,
    IReadOnlyList<string> KilledArchetypeIds,
    int SurvivedProtectedUnitCount = 0,
    int ActiveGodBeastRebirthTier = 0,
    string? SourceTag = null,
    IReadOnlyList<string>? BonusTags = null,
    IReadOnlyList<string>? CapturedPetTemplateIds = null,
    string? SpawnGroupId = null,
    IReadOnlyList<string>? KilledUnitTemplateIds = null,
    IReadOnlyList<long>? ParticipantAccountIds = null,
    bool IsEscaped = false,
    IReadOnlyDictionary<long, BattleAccountMetrics>? ParticipantMetrics = null) : IDomainEvent
{
    /// <summary>
    /// Stamped in UTC when the record is built. A `with` copy keeps the original time unless it is
    /// set again.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;

    /// <summary>
    /// Passes the explicit participant list, which may be null, together with the owning AccountId
    /// to the shared helper. That helper decides which accounts count as participants.
    /// </summary>
    public IReadOnlyList<long> GetEffectiveParticipantAccountIds()
        => DomainEventParticipantHelper.ResolveEffectiveAccounts(ParticipantAccountIds, AccountId);
}
