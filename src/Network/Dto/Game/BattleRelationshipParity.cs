/*
 * Keeps an in-memory set of battle link states keyed by string id and changes it only from
 * payloads and a tick that the caller passes in. Apply sends remove-style payloads down a fixed
 * order: explicit id, then source/target pair, then single unit, then clear everything. Any other
 * payload is checked for two distinct nonzero units, given an id, and upserted with an expiry
 * computed from the current tick. Expired links stay stored until PruneExpired is called with a
 * later tick. The attach state record uses the same expiry rule and unit-matching rule as links.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 战斗连接线状态：记录连线 id、两端单位、样式、资源 id，以及起始 / 持续 / 到期 tick。
/// 按调用方传入的 tick 判断是否到期。
/// </summary>
public sealed record BattleLinkState(
    string LinkId,
    int SourceUnit,
    int TargetUnit,
    string Style,
    string AssetId,
    int StartTick,
    int DurationTicks,
    int? ExpireAtTick)
{
    /// <summary>
    /// <c>ExpireAtTick</c> 有值且 <c>tick &gt;= ExpireAtTick</c> 时视为到期。
    /// </summary>
    public bool IsExpiredAt(int tick) =>
        ExpireAtTick.HasValue && tick >= ExpireAtTick.Value;

    /// <summary>
    /// <c>SourceUnit == unitId</c> 或 <c>TargetUnit == unitId</c> 时返回 <c>true</c>。
    /// 为安全起见：<c>unitId == 0</c> 一律返回 <c>false</c>（不存在 0 单位 id 的语义）。
    /// </summary>
    public bool InvolvesUnit(int unitId) =>
        unitId != 0 && (SourceUnit == unitId || TargetUnit == unitId);
}

/// <summary>
/// <see cref="BattleLinkLifecycleTracker.Apply"/> 的返回值。
/// </summary>
public readonly record struct BattleLinkMutationResult(
    /// <summary>本次调用是否使连接线状态发生了变化。</summary>
    bool Changed,
    /// <summary>新增 / 合并后的 link（移除语义下为 null）。</summary>
    BattleLinkState? UpsertedLink,
    /// <summary>移除语义下受影响的 link id 列表（非移除语义下为空集）。</summary>
    IReadOnlyList<string> RemovedLinkIds);

/// <summary>
/// 连接线的纯数据生命周期管理器。
/// 不依赖任何 IO / Net / 时间源，只按调用方传入的 <c>currentTick</c> 决定行为。
/// </summary>
public sealed class BattleLinkLifecycleTracker
{
    /// <summary>
    /// Keys are compared ordinally and are case-sensitive. Ids are stored trimmed, so every lookup
    /// and removal trims its input first.
    /// </summary>
    private readonly Dictionary<string, BattleLinkState> _links = new(StringComparer.Ordinal);

    public int Count => _links.Count;

    /// <summary>
    /// This is the dictionary's live value view, so it reflects later changes. It also still
    /// contains links that have expired but have not yet been pruned.
    /// </summary>
    public IReadOnlyCollection<BattleLinkState> ActiveLinks => _links.Values;

    /// <summary>按 link id（trim 后）查找状态。未找到返回 <c>false</c>。</summary>
    public bool TryGetLink(string? linkId, out BattleLinkState? state)
    {
        if (string.IsNullOrWhiteSpace(linkId))
        {
            state = null;
            return false;
        }

        // Trimming here matches how ids are stored, so " a " finds the link stored as "a".
        return _links.TryGetValue(linkId.Trim(), out state);
    }

    /// <summary>
    /// <c>Clear</c> 为真，或 <c>Style</c> 为 <c>remove</c> / <c>clear</c>（忽略大小写）时视为移除。
    /// </summary>
    public static bool IsRemovePayload(BattleLinkOpPayload payload)
    {
        if (payload.Clear)
        {
            return true;
        }

        // The Clear flag takes priority. Otherwise only the exact words remove or clear, ignoring
        // case, count as removal.
        return string.Equals(payload.Style, "remove", StringComparison.OrdinalIgnoreCase)
            || string.Equals(payload.Style, "clear", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 显式 <c>link_id</c> 优先；否则由 <c>source:target:style</c> 拼成 <c>link:Source:Target:Style</c>；
    /// 都拿不到则返回空串。
    /// </summary>
    public static string ResolveLinkId(BattleLinkOpPayload payload)
    {
        if (!string.IsNullOrWhiteSpace(payload.LinkId))
        {
            return payload.LinkId.Trim();
        }

        // Example: source 3, target 7 and a blank style give "link:3:7:chain". Style case is kept,
        // so "Beam" and "beam" produce different ids.
        if (payload.SourceUnit != 0 && payload.TargetUnit != 0)
        {
            var styleTag = string.IsNullOrWhiteSpace(payload.Style) ? "chain" : payload.Style.Trim();
            return $"link:{payload.SourceUnit}:{payload.TargetUnit}:{styleTag}";
        }

        return string.Empty;
    }

    /// <summary>
    /// 按 payload 新增 / 更新 / 移除连接线。
    ///
    /// <para>契约：</para>
    /// <list type="bullet">
    /// <item><description>remove / clear：按 link_id、source+target pair、单端单位依次定位移除；都没有时清空全部。</description></item>
    /// <item><description>new：source==0 或 target==0 或 source==target → Changed=false（自环视为非法，不写入）。</description></item>
    /// <item><description>DurationTicks≤0 走永久线；ExpireAtTick=current+duration 走有限期到期。</description></item>
    /// <item><description>同 LinkId 重复 Apply 走原地更新（覆盖 Upserted 字段、保持 Changed=true）。</description></item>
    /// </list>
    /// </summary>
    public BattleLinkMutationResult Apply(BattleLinkOpPayload payload, int currentTick)
    {
        if (payload is null)
        {
            return new BattleLinkMutationResult(false, null, Array.Empty<string>());
        }

        // ── remove / clear ──────────────────────────────────────────
        if (IsRemovePayload(payload))
        {
            var removed = new List<string>();
            // A non-blank LinkId decides the removal alone. The unit fields are ignored even when
            // no link has that id.
            if (!string.IsNullOrWhiteSpace(payload.LinkId))
            {
                var lid = payload.LinkId.Trim();
                if (_links.Remove(lid))
                {
                    removed.Add(lid);
                }
            }
            else if (payload.SourceUnit != 0 && payload.TargetUnit != 0)
            {
                // The snapshot via ToArray lets entries be removed while iterating. The match is
                // directional, so 3→7 does not remove 7→3, and it removes every style between that
                // pair.
                foreach (var pair in _links.Where(p =>
                             p.Value.SourceUnit == payload.SourceUnit
                             && p.Value.TargetUnit == payload.TargetUnit).ToArray())
                {
                    if (_links.Remove(pair.Key))
                    {
                        removed.Add(pair.Key);
                    }
                }
            }
            else if (payload.SourceUnit != 0)
            {
                // RemoveUnit drops links where this unit is at either end, not only links where it
                // is the source.
                removed.AddRange(RemoveUnit(payload.SourceUnit));
            }
            else if (payload.TargetUnit != 0)
            {
                removed.AddRange(RemoveUnit(payload.TargetUnit));
            }
            else
            {
                // 既无 LinkId 又无任何单位：按"全部清空"处理。
                removed.AddRange(ClearAll());
            }

            // Changed is false when nothing matched. UpsertedLink is always null on the removal
            // path.
            return new BattleLinkMutationResult(removed.Count > 0, null, removed);
        }

        // ── new / update ────────────────────────────────────────────
        // 显式契约：自环（sourceUnit==targetUnit）视作非法——直接返回 Changed=false，不写入字典。
        // 上层若需要自环事件可以自行处理，本类只关心"双端均为不同的合法单位"的连线语义。
        if (payload.SourceUnit == 0 || payload.TargetUnit == 0 || payload.SourceUnit == payload.TargetUnit)
        {
            // This check runs before the id is resolved, so an explicit LinkId cannot create a
            // link with a zero unit or a self-loop.
            return new BattleLinkMutationResult(false, null, Array.Empty<string>());
        }

        var linkId = ResolveLinkId(payload);
        if (string.IsNullOrEmpty(linkId))
        {
            return new BattleLinkMutationResult(false, null, Array.Empty<string>());
        }

        // Blank styles default to "chain", the same default ResolveLinkId uses, so a derived id
        // and the stored Style agree.
        var style = string.IsNullOrWhiteSpace(payload.Style) ? "chain" : payload.Style.Trim();
        // A negative or zero duration becomes 0 and leaves ExpireAtTick null, which makes the link
        // permanent. Example: tick 100 with duration 30 gives expiry 130, so IsExpiredAt(129) is
        // false and IsExpiredAt(130) is true.
        var duration = Math.Max(0, payload.DurationTicks);
        int? expire = duration > 0 ? currentTick + duration : null;
        var stored = new BattleLinkState(
            linkId,
            payload.SourceUnit,
            payload.TargetUnit,
            style,
            payload.AssetId?.Trim() ?? string.Empty,
            currentTick,
            duration,
            expire);

        // The indexer overwrites any entry with the same id. StartTick and expiry are recomputed
        // from currentTick, so reapplying restarts the timer, and Changed is true even when
        // nothing differs.
        _links[linkId] = stored;
        return new BattleLinkMutationResult(true, stored, Array.Empty<string>());
    }

    /// <summary>按 link id（trim 后）移除一条 link。</summary>
    public bool RemoveLink(string? linkId)
    {
        if (string.IsNullOrWhiteSpace(linkId))
        {
            return false;
        }

        return _links.Remove(linkId.Trim());
    }

    /// <summary>
    /// 移除在 <c>currentTick</c> 时已到期的连线，返回被移除的 link id。
    /// </summary>
    public IReadOnlyList<string> PruneExpired(int currentTick)
    {
        // Returning the shared empty array avoids allocating when nothing is stored.
        if (_links.Count == 0)
        {
            return Array.Empty<string>();
        }

        var removed = new List<string>();
        foreach (var item in _links.ToArray())
        {
            // Only links with an ExpireAtTick can match, so permanent links are never pruned here.
            if (item.Value.IsExpiredAt(currentTick) && _links.Remove(item.Key))
            {
                removed.Add(item.Key);
            }
        }

        return removed;
    }

    /// <summary>
    /// 移除涉及该单位的全部连线，返回被移除的 link id。
    /// </summary>
    public IReadOnlyList<string> RemoveUnit(int unitId)
    {
        // Unit 0 never matches, which is consistent with InvolvesUnit.
        if (unitId == 0 || _links.Count == 0)
        {
            return Array.Empty<string>();
        }

        var removed = new List<string>();
        foreach (var item in _links.ToArray())
        {
            if (item.Value.InvolvesUnit(unitId) && _links.Remove(item.Key))
            {
                removed.Add(item.Key);
            }
        }

        return removed;
    }

    public IReadOnlyList<string> ClearAll()
    {
        if (_links.Count == 0)
        {
            return Array.Empty<string>();
        }

        // Keys are copied before Clear, so the returned array lists every removed id independently
        // of the now-empty dictionary.
        var keys = _links.Keys.ToArray();
        _links.Clear();
        return keys;
    }
}

// ══════════════════════════════════════════════════════════════════════
//  BattleUnitAttach
// ══════════════════════════════════════════════════════════════════════

public sealed record BattleUnitAttachState(
    string AttachId,
    int HostUnit,
    int ChildUnit,
    string Anchor,
    float OffsetX,
    float OffsetY,
    int StartTick,
    int DurationTicks,
    int? ExpireAtTick,
    bool IsEventPulse)
{
    /// <summary>
    /// Expiry is inclusive: a pulse ending at tick 50 counts as expired at tick 50.
    /// </summary>
    public bool IsExpiredAt(int tick) => ExpireAtTick.HasValue && tick >= ExpireAtTick.Value;

    /// <summary>
    /// A unit matches as host, or as child when a child is set. Unit 0 never matches either end.
    /// </summary>
    public bool InvolvesUnit(int unitId) =>
        unitId != 0 && (HostUnit == unitId || (ChildUnit != 0 && ChildUnit == unitId));
}
