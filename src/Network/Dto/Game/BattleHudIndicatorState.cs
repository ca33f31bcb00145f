/*
 * Tracks, per unit id, up to three head or foot HUD indicators (a tactics mark, an intent
 * telegraph and a foot indicator) and answers whether each should be drawn under the current
 * visibility phase. Payload-driven Apply methods set or clear one indicator at a time. Every
 * public mutator returns a change result whose affected unit ids are in ascending order, so a
 * caller can redraw just those units. All per-indicator writes go through SetUnitState, which
 * drops a unit's entry when its record reports IsEmpty. Snapshots can be exported and replayed to
 * rebuild the whole state, and static helpers parse wire strings and compute head-stack layout
 * offsets.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Room-local actor-head HUD indicator state (no game or presentation dependencies).
/// </summary>
public sealed class BattleHudIndicatorState
{
    /// <summary>
    /// Keyed by unit id. Entries whose record is empty are removed, so Count also serves as the
    /// "anything active" test.
    /// </summary>
    private readonly Dictionary<int, BattleUnitHudIndicators> _units = new();

    public BattleHudVisibilityPhase VisibilityPhase { get; private set; } = BattleHudVisibilityPhase.CommandSelection;
    /// <summary>
    /// Only read by ShouldRenderFootIndicator, and only while the phase is ActionPlayback.
    /// </summary>
    public bool ShowFootIndicatorInPlayback { get; set; } = true;

    /// <summary>
    /// With the default ExclusivePerCamp policy, applying a foot indicator removes any other foot
    /// indicator in the same camp.
    /// </summary>
    public BattleHudIndicatorState(BattleFootExclusionPolicy footExclusionPolicy = BattleFootExclusionPolicy.ExclusivePerCamp)
    {
        FootExclusionPolicy = footExclusionPolicy;
    }

    public BattleFootExclusionPolicy FootExclusionPolicy { get; set; }

    public bool HasAnyActiveIndicators => _units.Count > 0;

    public int TrackedUnitCount => _units.Count;

    public IReadOnlyCollection<int> TrackedUnits => _units.Keys;

    public bool TryGetUnit(int unitId, out BattleUnitHudIndicators state) => _units.TryGetValue(unitId, out state);

    public BattleTacticsMarkState? GetTacticsMark(int unitId) =>
        _units.TryGetValue(unitId, out var state) ? state.TacticsMark : null;

    public BattleIntentTelegraphState? GetIntentTelegraph(int unitId) =>
        _units.TryGetValue(unitId, out var state) ? state.IntentTelegraph : null;

    public BattleFootIndicatorState? GetFootIndicator(int unitId) =>
        _units.TryGetValue(unitId, out var state) ? state.FootIndicator : null;

    /// <summary>
    /// Returns the first match in dictionary enumeration order, not the lowest id. While the policy
    /// stays exclusive, ApplyFootIndicator leaves at most one match per camp. Under MultiUnit,
    /// which match is returned is unspecified.
    /// </summary>
    public int? GetActiveFootUnit(BattleFootIndicatorCamp camp)
    {
        foreach (var (unitId, state) in _units)
        {
            if (state.FootIndicator is not null && state.FootIndicator.Camp == camp)
            {
                return unitId;
            }
        }

        return null;
    }

    /// <summary>
    /// Sorted by unit so the order does not depend on dictionary insertion order.
    /// </summary>
    public IReadOnlyList<BattleUnitHudIndicators> GetAllUnitStates() =>
        _units.Values.OrderBy(item => item.Unit).ToArray();

    public bool ShouldRenderTacticsMark(int unitId)
    {
        // Hidden overrides everything. Every other phase shows a tactics mark whenever one exists.
        if (VisibilityPhase == BattleHudVisibilityPhase.Hidden)
        {
            return false;
        }

        return _units.TryGetValue(unitId, out var state) && state.TacticsMark is not null;
    }

    public bool ShouldRenderIntentTelegraph(int unitId)
    {
        if (VisibilityPhase == BattleHudVisibilityPhase.Hidden)
        {
            return false;
        }

        return _units.TryGetValue(unitId, out var state) && state.IntentTelegraph is not null;
    }

    public bool ShouldRenderFootIndicator(int unitId)
    {
        if (VisibilityPhase == BattleHudVisibilityPhase.Hidden)
        {
            return false;
        }

        // Playback can suppress only the foot indicator. Tactics marks and intent telegraphs stay
        // visible in that phase.
        if (VisibilityPhase == BattleHudVisibilityPhase.ActionPlayback && !ShowFootIndicatorInPlayback)
        {
            return false;
        }

        return _units.TryGetValue(unitId, out var state) && state.FootIndicator is not null;
    }

    /// <summary>
    /// A phase change can alter the visibility of every tracked unit, so all ids are reported. With
    /// no units it still reports a change, with an empty list.
    /// </summary>
    public BattleHudChangeResult SetVisibilityPhase(BattleHudVisibilityPhase phase)
    {
        if (VisibilityPhase == phase)
        {
            return BattleHudChangeResult.NoChange;
        }

        VisibilityPhase = phase;
        if (_units.Count == 0)
        {
            return new BattleHudChangeResult(Array.Empty<int>(), true);
        }

        var affected = _units.Keys.OrderBy(id => id).ToArray();
        return new BattleHudChangeResult(affected, true);
    }

    public BattleHudChangeResult SetShowFootIndicatorInPlayback(bool show)
    {
        if (ShowFootIndicatorInPlayback == show)
        {
            return BattleHudChangeResult.NoChange;
        }

        ShowFootIndicatorInPlayback = show;
        // Only units with a foot indicator are reported. The list is built even when the current
        // phase is not ActionPlayback, where the flag has no visible effect.
        var affected = _units.Values
            .Where(u => u.FootIndicator is not null)
            .Select(u => u.Unit)
            .OrderBy(id => id)
            .ToArray();
        return new BattleHudChangeResult(affected, true);
    }

    public BattleHudChangeResult ApplyTacticsMark(TacticsMarkOpPayload payload, int tick = 0)
    {
        // Unit 0 is treated as no unit. The tick is stored on the new state and has no other use
        // here.
        if (payload is null || payload.Unit == 0)
        {
            return BattleHudChangeResult.NoChange;
        }

        var unitId = payload.Unit;
        // A clear is requested either by Visible being false or by Kind being clear, none, remove
        // or hide (trimmed, any case).
        var shouldClear = !payload.Visible || IsClearKeyword(payload.Kind);
        if (shouldClear)
        {
            if (!_units.TryGetValue(unitId, out var cleared) || cleared.TacticsMark is null)
            {
                return BattleHudChangeResult.NoChange;
            }

            // A clear that names a MarkId removes the mark only if the ids match, ignoring case,
            // with the payload id trimmed. If either id is blank the clear goes ahead. Example: a
            // stored "A1" is removed by "a1 " but kept by "B2".
            if (!string.IsNullOrWhiteSpace(payload.MarkId)
                && !string.IsNullOrWhiteSpace(cleared.TacticsMark.MarkId)
                && !string.Equals(cleared.TacticsMark.MarkId, payload.MarkId.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return BattleHudChangeResult.NoChange;
            }

            SetUnitState(unitId, cleared with { TacticsMark = null });
            return new BattleHudChangeResult(new[] { unitId }, true);
        }

        // Unknown or blank kinds fall back to Focus. When the payload has no text, the kind's
        // sub-tag becomes the displayed text.
        var kind = ParseTacticsKind(payload.Kind);
        var subTag = ResolveTacticsSubTag(kind);
        var text = string.IsNullOrWhiteSpace(payload.Text) ? subTag : payload.Text.Trim();
        var markId = payload.MarkId?.Trim() ?? string.Empty;
        var next = new BattleTacticsMarkState(unitId, markId, kind, text, subTag, tick);
        // GetOrCreateUnit does not insert an entry. The entry is stored only by the SetUnitState
        // call that follows.
        var current = GetOrCreateUnit(unitId);
        SetUnitState(unitId, current with { TacticsMark = next });
        return new BattleHudChangeResult(new[] { unitId }, true);
    }

    public BattleHudChangeResult ApplyIntentTelegraph(IntentTelegraphOpPayload payload, int tick = 0)
    {
        if (payload is null || payload.Unit == 0)
        {
            return BattleHudChangeResult.NoChange;
        }

        var unitId = payload.Unit;
        // For intents, the Severity field doubles as the place for a clear keyword.
        var shouldClear = !payload.Visible || IsClearKeyword(payload.Severity);
        if (shouldClear)
        {
            if (!_units.TryGetValue(unitId, out var cleared) || cleared.IntentTelegraph is null)
            {
                return BattleHudChangeResult.NoChange;
            }

            if (!string.IsNullOrWhiteSpace(payload.IntentKey)
                && !string.IsNullOrWhiteSpace(cleared.IntentTelegraph.IntentKey)
                && !string.Equals(cleared.IntentTelegraph.IntentKey, payload.IntentKey.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return BattleHudChangeResult.NoChange;
            }

            SetUnitState(unitId, cleared with { IntentTelegraph = null });
            return new BattleHudChangeResult(new[] { unitId }, true);
        }

        var severity = ParseIntentSeverity(payload.Severity);
        var subTag = ResolveIntentSubTag(severity);
        var intentKey = payload.IntentKey?.Trim() ?? string.Empty;
        // Label precedence: the trimmed payload label, then the intent key, then the severity
        // sub-tag.
        var label = !string.IsNullOrWhiteSpace(payload.Label) ? payload.Label.Trim()
            : !string.IsNullOrWhiteSpace(intentKey) ? intentKey : subTag;
        var next = new BattleIntentTelegraphState(unitId, intentKey, label, severity, payload.TargetUnit, subTag, tick);
        var current = GetOrCreateUnit(unitId);
        SetUnitState(unitId, current with { IntentTelegraph = next });
        return new BattleHudChangeResult(new[] { unitId }, true);
    }

    public BattleHudChangeResult ApplyFootIndicator(FootIndicatorOpPayload payload, int tick = 0)
    {
        if (payload is null || payload.Unit == 0)
        {
            return BattleHudChangeResult.NoChange;
        }

        var unitId = payload.Unit;
        // An indicator showing neither a ring nor an arrow is treated as a clear.
        var shouldClear = !payload.Visible || (!payload.ShowRing && !payload.ShowArrow);
        if (shouldClear)
        {
            if (!_units.TryGetValue(unitId, out var cleared) || cleared.FootIndicator is null)
            {
                return BattleHudChangeResult.NoChange;
            }

            SetUnitState(unitId, cleared with { FootIndicator = null });
            return new BattleHudChangeResult(new[] { unitId }, true);
        }

        var camp = ParseFootCamp(payload.Camp);
        // NaN or infinite angles become 0, and all other angles are folded into [0, 360).
        var angle = NormalizeAngleDegrees(payload.ArrowAngleDeg);
        var affected = new List<int>();

        // Other units are excluded before the new indicator is stored, so the displaced units are
        // included in the affected list.
        if (FootExclusionPolicy != BattleFootExclusionPolicy.MultiUnit)
        {
            // Iterates over a copy because SetUnitState replaces or removes entries while the loop
            // runs.
            foreach (var (otherUnit, otherState) in _units.ToArray())
            {
                if (otherUnit == unitId || otherState.FootIndicator is null)
                {
                    continue;
                }

                // ExclusiveGlobal clears every other unit's foot indicator, and ExclusivePerCamp
                // clears only those in the same camp. Example under PerCamp: ally 3 is shown and
                // ally 5 is applied, so 3 is cleared and affected becomes [3, 5]. An enemy on unit
                // 7 would be left as is.
                var shouldExclude = FootExclusionPolicy switch
                {
                    BattleFootExclusionPolicy.ExclusiveGlobal => true,
                    BattleFootExclusionPolicy.ExclusivePerCamp => otherState.FootIndicator.Camp == camp,
                    _ => false
                };

                if (!shouldExclude)
                {
                    continue;
                }

                SetUnitState(otherUnit, otherState with { FootIndicator = null });
                affected.Add(otherUnit);
            }
        }

        var next = new BattleFootIndicatorState(unitId, camp, payload.ShowRing, payload.ShowArrow, angle, tick);
        var current = GetOrCreateUnit(unitId);
        SetUnitState(unitId, current with { FootIndicator = next });
        affected.Add(unitId);
        // Displaced ids are added in dictionary order, so the list is sorted to keep the ascending
        // contract.
        affected.Sort();
        return new BattleHudChangeResult(affected, true);
    }

    /// <summary>
    /// Removes all three indicators at once, calling Remove directly rather than going through
    /// SetUnitState.
    /// </summary>
    public BattleHudChangeResult ClearUnit(int unitId)
    {
        if (!_units.Remove(unitId))
        {
            return BattleHudChangeResult.NoChange;
        }

        return new BattleHudChangeResult(new[] { unitId }, true);
    }

    public BattleHudChangeResult ClearAll()
    {
        if (_units.Count == 0)
        {
            return BattleHudChangeResult.NoChange;
        }

        var affected = _units.Keys.OrderBy(id => id).ToArray();
        _units.Clear();
        return new BattleHudChangeResult(affected, true);
    }

    /// <summary>
    /// Replaces the whole state. Every previously tracked unit counts as affected, since it may now
    /// be cleared. Each mark is then replayed through the Apply methods, so parsing, clear keywords
    /// and foot exclusion behave exactly as they do for live operations.
    /// </summary>
    public BattleHudChangeResult ApplyActiveMarkSnapshot(IEnumerable<BattleActiveMarkSnapshotDto>? marks, int tick = 0)
    {
        var affected = new HashSet<int>(_units.Keys);
        // If there was prior state, wiping it counts as a change even when the snapshot is empty
        // or null.
        var hadState = _units.Count > 0;
        _units.Clear();

        var changed = false;
        if (marks is not null)
        {
            foreach (var mark in marks)
            {
                if (mark is null || mark.UnitNumber == 0)
                {
                    continue;
                }

                var kind = mark.Kind?.Trim() ?? string.Empty;
                // The mark's Kind picks the indicator: intent or intent_telegraph gives an intent
                // telegraph, foot_indicator or foot gives a foot indicator, bubble is skipped, and
                // anything else becomes a tactics mark.
                if (string.Equals(kind, "intent", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(kind, "intent_telegraph", StringComparison.OrdinalIgnoreCase))
                {
                    var result = ApplyIntentTelegraph(new IntentTelegraphOpPayload
                    {
                        Unit = mark.UnitNumber,
                        IntentKey = mark.MarkId,
                        Label = mark.Label,
                        Severity = mark.Severity,
                        TargetUnit = mark.TargetUnit,
                        Visible = true
                    }, tick);
                    changed |= result.Changed;
                    foreach (var u in result.AffectedUnits)
                    {
                        affected.Add(u);
                    }
                }
                else if (string.Equals(kind, "foot_indicator", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(kind, "foot", StringComparison.OrdinalIgnoreCase))
                {
                    // ShowRing is forced true, so a replayed foot mark is never read as a clear.
                    // The arrow shows when a target unit is positive or the angle differs from 0
                    // by more than 0.001.
                    var result = ApplyFootIndicator(new FootIndicatorOpPayload
                    {
                        Unit = mark.UnitNumber,
                        Camp = mark.Camp,
                        ShowRing = true,
                        ShowArrow = mark.TargetUnit > 0 || MathF.Abs(mark.ArrowAngleDeg) > 0.001f,
                        ArrowAngleDeg = mark.ArrowAngleDeg,
                        Visible = true
                    }, tick);
                    changed |= result.Changed;
                    foreach (var u in result.AffectedUnits)
                    {
                        affected.Add(u);
                    }
                }
                else if (!string.Equals(kind, "bubble", StringComparison.OrdinalIgnoreCase))
                {
                    // For kind tactics or tactics_mark, the actual kind comes from Severity, and a
                    // blank or "normal" severity means focus. Any other Kind string is parsed as
                    // the tactics kind itself. Example: kind "seal" gives Seal, and kind "tactics"
                    // with severity "guard" gives Protect.
                    var tacticsKind = string.Equals(kind, "tactics", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(kind, "tactics_mark", StringComparison.OrdinalIgnoreCase)
                        ? mark.Severity switch
                        {
                            { } s when !string.IsNullOrWhiteSpace(s) && !string.Equals(s, "normal", StringComparison.OrdinalIgnoreCase) => s,
                            _ => "focus"
                        }
                        : kind;

                    var result = ApplyTacticsMark(new TacticsMarkOpPayload
                    {
                        Unit = mark.UnitNumber,
                        MarkId = mark.MarkId,
                        Text = mark.Label,
                        Kind = tacticsKind,
                        Visible = true
                    }, tick);
                    changed |= result.Changed;
                    foreach (var u in result.AffectedUnits)
                    {
                        affected.Add(u);
                    }
                }
            }
        }

        // NoChange is returned only when nothing was tracked before and no replayed mark changed
        // anything.
        if (!hadState && !changed)
        {
            return BattleHudChangeResult.NoChange;
        }

        var affectedArray = affected.OrderBy(id => id).ToArray();
        return new BattleHudChangeResult(affectedArray, true);
    }

    /// <summary>
    /// Emits one DTO per indicator (up to three per unit) in ascending unit order. Tactics marks
    /// write their wire kind into both Kind and Severity. On re-import the else branch parses Kind
    /// directly, so seal round-trips to Seal. Foot ring and arrow flags are not exported. Re-import
    /// forces the ring on and derives the arrow from the angle alone.
    /// </summary>
    public List<BattleActiveMarkSnapshotDto> ExportActiveMarkSnapshots()
    {
        var list = new List<BattleActiveMarkSnapshotDto>();
        foreach (var state in _units.Values.OrderBy(u => u.Unit))
        {
            if (state.TacticsMark is not null)
            {
                list.Add(new BattleActiveMarkSnapshotDto
                {
                    UnitNumber = state.Unit,
                    MarkId = state.TacticsMark.MarkId,
                    Kind = ToTacticsKindWire(state.TacticsMark.Kind),
                    Label = state.TacticsMark.Text,
                    Severity = ToTacticsKindWire(state.TacticsMark.Kind)
                });
            }

            if (state.IntentTelegraph is not null)
            {
                list.Add(new BattleActiveMarkSnapshotDto
                {
                    UnitNumber = state.Unit,
                    MarkId = state.IntentTelegraph.IntentKey,
                    Kind = "intent",
                    Label = state.IntentTelegraph.Label,
                    Severity = ToSeverityWire(state.IntentTelegraph.Severity),
                    TargetUnit = state.IntentTelegraph.TargetUnit
                });
            }

            if (state.FootIndicator is not null)
            {
                list.Add(new BattleActiveMarkSnapshotDto
                {
                    UnitNumber = state.Unit,
                    Kind = "foot_indicator",
                    Camp = state.FootIndicator.Camp == BattleFootIndicatorCamp.Ally ? "ally" : "enemy",
                    ArrowAngleDeg = state.FootIndicator.ArrowAngleDeg
                });
            }
        }

        return list;
    }

    public static BattleTacticsMarkKind ParseTacticsKind(string? kind)
    {
        // Input is trimmed and lower-cased invariantly. Lower-casing leaves the CJK aliases
        // unchanged. Null, empty or unknown input gives Focus.
        var normalized = (kind ?? string.Empty).Trim().ToLowerInvariant();
        return normalized switch
        {
            "seal" or "control" or "cc" or "封印" => BattleTacticsMarkKind.Seal,
            "protect" or "guard" or "support" or "heal" or "aid" or "保护" or "援护" => BattleTacticsMarkKind.Protect,
            "warning" or "danger" or "alert" or "caution" or "预警" or "高危" => BattleTacticsMarkKind.Warning,
            _ => BattleTacticsMarkKind.Focus
        };
    }

    public static BattleIntentSeverity ParseIntentSeverity(string? severity)
    {
        // Null, empty or unknown input gives Normal.
        var normalized = (severity ?? string.Empty).Trim().ToLowerInvariant();
        return normalized switch
        {
            "danger" or "high" or "critical" or "fatal" or "boss" or "高危" => BattleIntentSeverity.Danger,
            "warning" or "warn" or "caution" or "medium" or "预警" or "蓄力" => BattleIntentSeverity.Warning,
            "support" or "buff" or "heal" or "protect" or "aid" or "援护" or "治疗" => BattleIntentSeverity.Support,
            _ => BattleIntentSeverity.Normal
        };
    }

    public static BattleFootIndicatorCamp ParseFootCamp(string? camp)
    {
        // Only the listed enemy aliases are recognised. Anything else, including null, is treated
        // as Ally.
        var normalized = (camp ?? string.Empty).Trim().ToLowerInvariant();
        return normalized switch
        {
            "enemy" or "hostile" or "monster" or "foe" or "敌方" or "敌" => BattleFootIndicatorCamp.Enemy,
            _ => BattleFootIndicatorCamp.Ally
        };
    }

    /// <summary>
    /// These sub-tags become the default display text when a payload supplies none.
    /// </summary>
    public static string ResolveTacticsSubTag(BattleTacticsMarkKind kind) => kind switch
    {
        BattleTacticsMarkKind.Seal => "封印",
        BattleTacticsMarkKind.Protect => "保护",
        BattleTacticsMarkKind.Warning => "预警",
        _ => "集火"
    };

    public static string ResolveIntentSubTag(BattleIntentSeverity severity) => severity switch
    {
        BattleIntentSeverity.Danger => "高危",
        BattleIntentSeverity.Warning => "预警",
        BattleIntentSeverity.Support => "援护",
        _ => "意图"
    };

    public static float NormalizeAngleDegrees(float degrees)
    {
        if (float.IsNaN(degrees) || float.IsInfinity(degrees))
        {
            return 0f;
        }

        // The double modulo folds negative angles into range. Example: -90 % 360 is -90, plus 360
        // gives 270, and 270 % 360 stays 270. Likewise 720 gives 0.
        var normalized = (degrees % 360f + 360f) % 360f;

        // Float rounding can leave a value a hair under 360. For example, -0.00002 comes out near
        // 359.99997 and is snapped to 0 here.
        return MathF.Abs(normalized - 360f) < 0.0001f ? 0f : normalized;
    }

    /// <summary>
    /// Total height of a vertical badge stack: n badge heights, n-1 gaps between them, plus one
    /// extra stack gap. Negative inputs are clamped to zero. Example: 3 badges of 20px with a 4px
    /// gap and a 6px stack gap give 60 + 8 + 6 = 74.
    /// </summary>
    public static float ComputeHeadStackExtraLiftPx(
        int visibleBadgeCount,
        float badgeScaledHeightPx,
        float badgeGapPx,
        float stackGapPx)
    {
        if (visibleBadgeCount <= 0)
        {
            return 0f;
        }

        var badgeHeight = MathF.Max(0f, badgeScaledHeightPx);
        var gap = MathF.Max(0f, badgeGapPx);
        var extraGap = MathF.Max(0f, stackGapPx);
        var badgesTotal = visibleBadgeCount * badgeHeight + ((visibleBadgeCount - 1) * gap);
        return badgesTotal + extraGap;
    }

    /// <summary>
    /// Subtracts both clamped lifts from the anchor. Example: anchor 500, base lift 30 and extra
    /// lift 74 give 396.
    /// </summary>
    public static float ComputeHeadStackStartY(float anchorY, float baseLiftPx, float extraLiftPx)
    {
        var stack = MathF.Max(0f, extraLiftPx);
        return anchorY - MathF.Max(0f, baseLiftPx) - stack;
    }

    /// <summary>
    /// The keywords that turn a tactics kind or intent severity into a clear request.
    /// </summary>
    private static bool IsClearKeyword(string? value)
    {
        var normalized = (value ?? string.Empty).Trim().ToLowerInvariant();
        return normalized is "clear" or "none" or "remove" or "hide";
    }

    /// <summary>
    /// The names produced here are accepted by ParseTacticsKind, so exported kinds parse back to
    /// the same value.
    /// </summary>
    private static string ToTacticsKindWire(BattleTacticsMarkKind kind) => kind switch
    {
        BattleTacticsMarkKind.Seal => "seal",
        BattleTacticsMarkKind.Protect => "protect",
        BattleTacticsMarkKind.Warning => "warning",
        _ => "focus"
    };

    private static string ToSeverityWire(BattleIntentSeverity severity) => severity switch
    {
        BattleIntentSeverity.Danger => "danger",
        BattleIntentSeverity.Warning => "warning",
        BattleIntentSeverity.Support => "support",
        _ => "normal"
    };

    /// <summary>
    /// Returns an empty record for unknown units without inserting it into the dictionary.
    /// </summary>
    private BattleUnitHudIndicators GetOrCreateUnit(int unitId)
    {
        if (_units.TryGetValue(unitId, out var existing))
        {
            return existing;
        }

        return new BattleUnitHudIndicators(unitId, null, null, null);
    }

    private void SetUnitState(int unitId, BattleUnitHudIndicators updated)
    {
        // Removing empty records keeps HasAnyActiveIndicators, TrackedUnitCount and TrackedUnits
        // limited to units with something to show.
        if (updated.IsEmpty)
        {
            _units.Remove(unitId);
        }
        else
        {
            _units[unitId] = updated;
        }
    }
}
