/*
 * Tracks role badges per unit and trimmed badge key by pairing two stores. Per-source status lives
 * in the multi-source tracker, while the slot and pulse deadline live locally in _meta. Apply
 * either releases or force-clears a badge, or acquires or refreshes a source, then builds a
 * BattleRoleBadgeState from the multi-source summary plus the stored metadata. GetBadge and
 * GetUnitBadges combine the two stores the same way and skip keys whose summary is null.
 * RemoveUnit and ClearAll clear both stores together so they stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public readonly record struct BattleUnitAttachMutationResult(
    bool Changed,
    BattleUnitAttachState? UpsertedAttach,
    IReadOnlyList<string>? RemovedAttachIds);

public sealed record BattleRoleBadgeState(
    int Unit,
    string BadgeKey,
    string Label,
    string Slot,
    int PulseUntilTick,
    BattleStatusVisualSummary Summary);

public readonly record struct BattleRoleBadgeMutationResult(
    bool Changed,
    bool ShouldUnloadVisual,
    BattleRoleBadgeState? ActiveBadge);

public sealed class BattleRoleBadgeTracker
{
    /// <summary>
    /// Default pulse window; for example Apply at tick 100 with defaults gives PulseUntilTick 118.
    /// </summary>
    public const int DefaultPulseTicks = 18;

    private readonly BattleMultiSourceStatusTracker _multiSource = new();
    /// <summary>
    /// A badge is reported only while it has an entry here and the multi-source tracker still
    /// returns a summary for the same key.
    /// </summary>
    private readonly Dictionary<(int Unit, string BadgeKey), (string Slot, int PulseUntilTick)> _meta = new();

    public int Count => _meta.Count;

    public BattleMultiSourceStatusTracker MultiSource => _multiSource;

    public BattleRoleBadgeMutationResult Apply(
        RoleBadgeOpPayload payload,
        int currentTick,
        int? explicitSourceUnit = null,
        int stacks = 1,
        int remainingTurns = 0,
        bool isPermanent = true,
        bool showRedDot = false,
        int pulseTicks = DefaultPulseTicks,
        bool forceClearAllSources = false)
    {
        // A null payload, unit 0 or blank key yields default: Changed false, no unload, no badge.
        if (payload == null || payload.Unit == 0 || string.IsNullOrWhiteSpace(payload.BadgeKey))
            return default;

        // Trimming here and in GetBadge makes " rage" and "rage" address the same entry.
        var key = payload.BadgeKey.Trim();
        var metaKey = (payload.Unit, key);

        // forceClearAllSources takes this branch even when Visible is true.
        if (!payload.Visible || forceClearAllSources)
        {
            if (forceClearAllSources)
            {
                var forced = _multiSource.ForceClearStatus(payload.Unit, key);
                _meta.Remove(metaKey);
                // Metadata is dropped whatever ForceClearStatus returns; both flags mirror its
                // result.
                return new BattleRoleBadgeMutationResult(forced, forced, null);
            }

            // Without an explicit source, source 0 is released, the same source the show path uses
            // through RefreshSource.
            var src = explicitSourceUnit ?? 0;
            var release = _multiSource.Release(payload.Unit, key, src, false);
            if (release.ShouldUnloadVisual)
            {
                _meta.Remove(metaKey);
                return new BattleRoleBadgeMutationResult(true, true, null);
            }

            // When the release leaves a summary, the badge is rebuilt with that summary but keeps
            // its earlier slot and pulse deadline.
            if (release.Summary != null && _meta.TryGetValue(metaKey, out var remaining))
            {
                var keptBadge = new BattleRoleBadgeState(
                    payload.Unit,
                    key,
                    release.Summary.Label,
                    remaining.Slot,
                    remaining.PulseUntilTick,
                    release.Summary);
                return new BattleRoleBadgeMutationResult(release.Changed, false, keptBadge);
            }

            return new BattleRoleBadgeMutationResult(release.Changed, false, null);
        }

        // A blank label falls back to the trimmed key.
        var label = string.IsNullOrWhiteSpace(payload.Label) ? key : payload.Label.Trim();
        var slot = NormalizeSlot(payload.Slot);
        // Negative pulseTicks clamp to 0; for example pulseTicks -5 at tick 40 gives a deadline of
        // 40.
        var pulseUntil = currentTick + Math.Max(0, pulseTicks);

        // With an explicit source the badge is acquired under that source; otherwise source 0 is
        // refreshed.
        var multiSourceResult = explicitSourceUnit.HasValue
            ? _multiSource.Acquire(payload.Unit, key, explicitSourceUnit.Value, stacks, remainingTurns, isPermanent, showRedDot, label)
            : _multiSource.RefreshSource(payload.Unit, key, 0, stacks, remainingTurns, isPermanent, showRedDot, label);

        // When the result is not visually active, default is returned and _meta is left as it was.
        if (!multiSourceResult.IsVisualActive || multiSourceResult.Summary == null)
            return default;

        // Every successful show overwrites the slot and restarts the pulse window.
        _meta[metaKey] = (slot, pulseUntil);
        var badge = new BattleRoleBadgeState(
            payload.Unit,
            key,
            multiSourceResult.Summary.Label,
            slot,
            pulseUntil,
            multiSourceResult.Summary);

        return new BattleRoleBadgeMutationResult(true, false, badge);
    }

    public BattleRoleBadgeState? GetBadge(int unitId, string badgeKey)
    {
        if (unitId == 0 || string.IsNullOrWhiteSpace(badgeKey)) return null;
        var key = badgeKey.Trim();
        if (!_meta.TryGetValue((unitId, key), out var meta)) return null;
        var summary = _multiSource.GetSummary(unitId, key);
        if (summary == null) return null;
        return new BattleRoleBadgeState(unitId, key, summary.Label, meta.Slot, meta.PulseUntilTick, summary);
    }

    public IReadOnlyList<BattleRoleBadgeState> GetUnitBadges(int unitId)
    {
        if (unitId == 0 || _meta.Count == 0) return Array.Empty<BattleRoleBadgeState>();

        var list = new List<BattleRoleBadgeState>();
        // Ordinal ordering by key keeps the output order stable; keys without a summary are
        // skipped but stay in _meta.
        foreach (var kv in _meta.Where(p => p.Key.Unit == unitId).OrderBy(p => p.Key.BadgeKey, StringComparer.Ordinal))
        {
            var summary = _multiSource.GetSummary(kv.Key.Unit, kv.Key.BadgeKey);
            if (summary == null) continue;
            list.Add(new BattleRoleBadgeState(kv.Key.Unit, kv.Key.BadgeKey, summary.Label, kv.Value.Slot, kv.Value.PulseUntilTick, summary));
        }

        return list;
    }

    public IReadOnlyList<(int Unit, string BadgeKey)> RemoveUnit(int unitId)
    {
        if (unitId == 0) return Array.Empty<(int, string)>();

        // The result starts with the keys ClearUnit returns; metadata keys are appended only when
        // not already listed.
        var cleared = _multiSource.ClearUnit(unitId, false);
        var outList = new List<(int, string)>(cleared);
        // ToArray snapshots the keys so removing them does not break the enumeration.
        foreach (var k in _meta.Keys.Where(k => k.Unit == unitId).ToArray())
        {
            _meta.Remove(k);
            if (!outList.Contains(k)) outList.Add(k);
        }

        return outList;
    }

    public void ClearAll()
    {
        _multiSource.ClearAll();
        _meta.Clear();
    }

    /// <summary>
    /// Examples: null or blank gives top_right, " Head " gives top_center, "LEFT" gives top_left,
    /// and an unknown value such as "bottom" gives top_right.
    /// </summary>
    public static string NormalizeSlot(string? slot)
    {
        if (string.IsNullOrWhiteSpace(slot)) return "top_right";
        return slot.Trim().ToLowerInvariant() switch
        {
            "top_left" or "left" => "top_left",
            "top_center" or "center" or "head" => "top_center",
            _ => "top_right",
        };
    }
}
