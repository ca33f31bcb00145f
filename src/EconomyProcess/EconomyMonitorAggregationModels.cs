using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.EconomyProcess
{
    /// <summary>
    /// Deterministic descriptor for one required Sankey asset/material branch.
    /// </summary>
    /// <param name="AssetKey">Stable business key such as gold, heavenKey, myceliumChain, essence, or artifactResidue.</param>
    /// <param name="DisplayNameZh">Simplified Chinese display label.</param>
    /// <param name="Category">Display category such as currency, resource, key, medicine, or artifact.</param>
    /// <param name="UnitZh">Simplified Chinese display unit.</param>
    /// <param name="MatchedItemTemplateIds">Known item template ids currently matched to this asset when applicable.</param>
    public sealed record SankeyAssetDescriptor(
        string AssetKey,
        string DisplayNameZh,
        string Category,
        string UnitZh,
        IReadOnlyList<int> MatchedItemTemplateIds);

    /// <summary>
    /// Redundant ledger input so P1-12 does not depend on P1-09 internals.
    /// </summary>
    /// <param name="LedgerEntryId">Original ledger entry id.</param>
    /// <param name="AccountId">Player account id.</param>
    /// <param name="ResourceKey">Normalized ledger resource key.</param>
    /// <param name="DeltaAmount">Ledger delta.</param>
    /// <param name="BalanceAfter">Authoritative reported balance after mutation.</param>
    /// <param name="PoolTier">P / B / E / auxiliary tier.</param>
    /// <param name="SystemDomain">System domain from source context.</param>
    /// <param name="SourceId">Source id from source context.</param>
    /// <param name="StageId">Optional stage id.</param>
    /// <param name="ItemTemplateId">Optional item template id.</param>
    /// <param name="MaterialTag">Optional material tag.</param>
    /// <param name="OccurredAtUtc">Optional original event timestamp.</param>
    public sealed record EconomyLedgerRecordInput(
        string LedgerEntryId,
        long AccountId,
        string ResourceKey,
        long DeltaAmount,
        long BalanceAfter,
        EconomyPoolTier PoolTier,
        string SystemDomain,
        string SourceId,
        string? StageId = null,
        int? ItemTemplateId = null,
        string? MaterialTag = null,
        DateTimeOffset? OccurredAtUtc = null)
    {
        /// <summary>
        /// Converts one ledger entry into deterministic input.
        /// </summary>
        /// <param name="entry">Ledger entry.</param>
        /// <param name="itemTemplateId">Optional item template id.</param>
        /// <param name="materialTag">Optional material tag.</param>
        /// <returns>Ledger input record.</returns>
        public static EconomyLedgerRecordInput FromLedgerEntry(EconomyLedgerEntry entry, int? itemTemplateId = null, string? materialTag = null)
        {
            // A null entry throws ArgumentNullException at once instead of a
            // NullReferenceException partway through the copy. The entry's SourceContext is read
            // without a null check, so it must be set.
            ArgumentNullException.ThrowIfNull(entry);
            // Copies the ledger entry's fields one for one and flattens its source context into
            // SystemDomain, SourceId and StageId, so the aggregation reads only this record.
            // DeltaAmount and BalanceAfter are copied unchanged: a delta of -120 with a reported
            // balance of 380 stays -120 and 380 here and is not recomputed from earlier entries.
            // ItemTemplateId and MaterialTag do not come from the entry; they are only whatever
            // the caller passes, and stay null when omitted, so an asset matched by template id or
            // material tag needs the caller to supply them. OccurredAtUtc keeps the entry's
            // original timestamp, not the time of conversion.
            return new EconomyLedgerRecordInput(
                LedgerEntryId: entry.LedgerEntryId,
                AccountId: entry.AccountId,
                ResourceKey: entry.ResourceKey,
                DeltaAmount: entry.DeltaAmount,
                BalanceAfter: entry.BalanceAfter,
                PoolTier: entry.PoolTier,
                SystemDomain: entry.SourceContext.SystemDomain,
                SourceId: entry.SourceContext.SourceId,
                StageId: entry.SourceContext.StageId,
                ItemTemplateId: itemTemplateId,
                MaterialTag: materialTag,
                OccurredAtUtc: entry.OccurredAtUtc);
        }
    }

    /// <summary>
    /// Flat Sankey node DTO.
    /// No links, path labels, connector geometry, UI layout, or animation fields are produced.
    /// </summary>
    /// <param name="NodeId">Stable node id.</param>
    /// <param name="Code">Stable exported DTO label.</param>
    /// <param name="TitleZh">Simplified Chinese display title.</param>
    /// <param name="Side">"Income" or "Sink".</param>
    /// <param name="Amount">Deterministic aggregate amount.</param>
    /// <param name="SharePct">Deterministic share percent on its side.</param>
    /// <param name="TargetSharePct">Target share percent from the matrix.</param>
    /// <param name="DeviationPct">Signed deviation from target.</param>
    /// <param name="AlertLevel">LogOnly / Watch / Page.</param>
    /// <param name="RecommendedDomainKey">Tuning domain key.</param>
    /// <param name="RecommendedKnobKey">Read-only tuning knob key.</param>
    public sealed record EconomySankeyNodeDto(
        string NodeId,
        string Code,
        string TitleZh,
        string Side,
        long Amount,
        double SharePct,
        double TargetSharePct,
        double DeviationPct,
        string AlertLevel,
        string RecommendedDomainKey,
        string RecommendedKnobKey);
}
