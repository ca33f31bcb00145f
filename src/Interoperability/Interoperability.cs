using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// Resolves the participant account IDs of a domain event.
/// </summary>
public static class DomainEventParticipantHelper
{
    /// <summary>
    /// Resolves the effective domain event participant account IDs.
    /// Positive IDs are kept once each in their original order; if none remain,
    /// the fallback account ID is used when it is positive.
    /// </summary>
    /// <param name="participantAccountIds">Declared domain event participant accounts.</param>
    /// <param name="fallbackAccountId">Fallback account ID.</param>
    /// <returns>The active list of target participant account identifiers.</returns>
    public static IReadOnlyList<long> ResolveEffectiveAccounts(
        IReadOnlyList<long>? participantAccountIds,
        long fallbackAccountId = 0)
    {
        // With no input at all the result is a single-item array holding the fallback, or an empty
        // array when the fallback is zero or negative.
        if (participantAccountIds is null || participantAccountIds.Count == 0)
        {
            return fallbackAccountId > 0 ? new[] { fallbackAccountId } : Array.Empty<long>();
        }

        var list = new List<long>(participantAccountIds.Count);
        var seen = new HashSet<long>();
        foreach (var acc in participantAccountIds)
        {
            // Zero and negative IDs are dropped, and the HashSet keeps only the first occurrence,
            // so { 5, 0, 7, 5 } becomes { 5, 7 }.
            if (acc > 0 && seen.Add(acc))
            {
                list.Add(acc);
            }
        }

        // The fallback is added only when every declared ID was filtered out, never alongside
        // valid participants.
        if (list.Count == 0 && fallbackAccountId > 0)
        {
            list.Add(fallbackAccountId);
        }

        return list;
    }
}

/// <summary>
/// Represents battle outcome metrics contributed by a single participant account in a room battle.
/// </summary>
public sealed record BattleAccountMetrics(
    long TotalDamageDealt,
    long TotalDamageTaken,
    int SurvivedRoleCount,
    bool IsEscaped = false);
