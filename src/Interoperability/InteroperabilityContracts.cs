/*
 * Immutable records carry the outcome of an economy transaction: a result holds entity previews
 * and ledger entries, each tagged with an economy pool tier.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// The last three values default to null when a caller omits them.
/// </summary>
public sealed record GeneratedEntityPreview(
    string EntityCategory,
    int TemplateId,
    string PreviewInstanceId,
    EconomyPoolTier PoolTier,
    bool IsBound,
    int? LevelOrGemGrade = null,
    string? UnidentifiedLuckTier = null,
    IReadOnlyDictionary<string, string>? AttributesSummary = null);

/// <summary>
/// DeltaAmount is a signed long, so it can hold decreases; MeritCapTruncatedAmount defaults to
/// zero.
/// </summary>
public sealed record EconomyLedgerEntry(
    string LedgerEntryId,
    long AccountId,
    string ResourceKey,
    long DeltaAmount,
    long BalanceAfter,
    EconomyPoolTier PoolTier,
    EconomySourceContext SourceContext,
    DateTimeOffset OccurredAtUtc,
    long MeritCapTruncatedAmount = 0);

/// <summary>
/// The error, replay and mail-fallback values default to false or null, so a plain result needs
/// only the first five arguments.
/// </summary>
public sealed record EconomyTransactionResult(
    bool Success,
    bool IsDryRun,
    string IdempotencyKey,
    IReadOnlyList<GeneratedEntityPreview> GeneratedPreviews,
    IReadOnlyList<EconomyLedgerEntry> LedgerEntries,
    bool IsIdempotentReplay = false,
    string? ErrorCode = null,
    string? ErrorMessage = null,
    bool FellBackToMail = false,
    string? FallbackMailUid = null);
