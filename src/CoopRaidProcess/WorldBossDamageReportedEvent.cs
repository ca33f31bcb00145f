/*
 * Describes one reported world boss damage result as a cross-domain event, with a generated event
 * identifier and a fixed source domain tag.
 */
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.CoopRaidProcess;

/// <summary>
/// 跨域事件：协同突击域。
/// </summary>
public sealed record WorldBossDamageReportedEvent(
    string SessionId,
    string AccountId,
    string TeamId,
    int EchelonIndex,
    int TeamAvgLevel,
    long RawDamageDealt,
    int TurnsElapsed,
    IReadOnlyList<int> RoleIdsUsed,
    string IdempotencyKey,
    DateTimeOffset OccurredAtUtc) : IDomainEvent
{
    /// <summary>
    /// Each new instance gets a fresh Guid unless an initializer sets one, but a with-expression
    /// copy keeps the original's value.
    /// </summary>
    public Guid EventId { get; init; } = Guid.NewGuid();
    public string SourceDomain => "coop_raid";
}
