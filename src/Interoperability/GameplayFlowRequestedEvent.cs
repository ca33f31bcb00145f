/*
 * Event naming a requested gameplay flow by run, gameplay, account, flow, stage and block index,
 * with an optional activity instance and parameters.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// Gameplay flow requested lifecycle interoperability event contract.
/// </summary>
public sealed record GameplayFlowRequestedEvent(
    string GameplayRunId,
    string GameplayId,
    long AccountId,
    string FlowId,
    string StageId,
    int BlockIndex,
    string? ActivityInstanceId = null,
    IReadOnlyDictionary<string, string>? Parameters = null) : IDomainEvent
{
    /// <summary>
    /// Stamped with the current UTC time at construction unless an initializer sets it.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
