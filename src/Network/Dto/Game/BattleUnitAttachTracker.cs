/*
 * Folds UnitAttachOpPayload commands into a map of current attach states keyed by attach id. In
 * clear mode, Apply removes entries by id, by host and child pair, by a single unit, or all of
 * them. Otherwise it decides whether the attach is natural or linked, resolves duration, expiry,
 * anchor and id, and upserts one state. Every removal path returns the removed ids so callers can
 * rebuild incrementally. Expiry is only acted on when PruneExpired is called with the current
 * tick.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 战斗单位身上附加状态跟踪器。
///
/// <para>把单次的 <see cref="UnitAttachOpPayload"/> 指令折算成「当前还有哪些附加物挂在哪个单位身上」的状态视图。</para>
///
/// <list type="bullet">
///   <item><description><b>id</b>：attach_id 是 <c>string</c>。上游没给 id 时，按「主机单位 ID + 子单位 ID + 锚点」确定性生成，同一输入总得到同一 id。</description></item>
///   <item><description>anchor 缺省时：自然挂型取 event_pulse，其余取 guard。</description></item>
///   <item><description><c>clear=true</c> 时按 attach_id、主机+子单位、单个单位或全部清掉附加状态。</description></item>
/// </list>
///
/// <para>线程安全：所有方法都假设单线程调用；状态容器是普通 Dictionary。</para>
/// </summary>
public sealed class BattleUnitAttachTracker
{
    /// <summary>自然挂型未给持续时间时的默认持续 tick。</summary>
    public const int DefaultEventPulseTicks = 36;

    /// <summary>
    /// The ordinal comparer keeps ids that differ only by case as separate entries; ids are stored
    /// trimmed.
    /// </summary>
    private readonly Dictionary<string, BattleUnitAttachState> _attaches = new(System.StringComparer.Ordinal);

    /// <summary>当前存活的附加状态条数(测试 / 调试用)。</summary>
    public int Count => _attaches.Count;

    /// <summary>当前所有活跃附加状态的只读视图。</summary>
    public IReadOnlyCollection<BattleUnitAttachState> ActiveAttaches => _attaches.Values;

    /// <summary>
    /// 把 Payload 写入附加状态(含 attach_id 归一 / TTL 推算)，或按 clear 语义清理。
    /// 结果披露被写入的状态或被清掉的 id 列表(UI 层按动作做增量重建)。
    /// </summary>
    /// <param name="payload">合服 DTO。</param>
    /// <param name="currentTick">当前帧逻辑 tick(用于 TTL 推算)。</param>
    /// <param name="durationTicks">
    /// 可选显式持续 tick。自然挂型给 0 时取 <see cref="DefaultEventPulseTicks"/>；其余给 0 表示常驻。
    /// 比例语义：绝对帧。
    /// </param>
    public BattleUnitAttachMutationResult Apply(UnitAttachOpPayload payload, int currentTick, int durationTicks = 0)
    {
        // A null payload changes nothing and reports an empty removal list.
        if (payload is null) return new BattleUnitAttachMutationResult(false, null, System.Array.Empty<string>());

        // 清空动作：attach_id 非空只清该单个；
        // 否则依次按 host+child、仅 host、仅 child 清理，都没给则全部清空。
        if (payload.Clear)
        {
            var cleared = new List<string>();
            // An explicit id takes priority, and the unit fields are then ignored.
            if (!string.IsNullOrWhiteSpace(payload.AttachId))
            {
                var trimmed = payload.AttachId.Trim();
                if (_attaches.Remove(trimmed)) cleared.Add(trimmed);
            }
            else if (payload.HostUnit != 0 && payload.ChildUnit != 0)
            {
                // Natural attaches are stored with ChildUnit 0, so a clear naming a nonzero child
                // matches only linked attaches; ToArray snapshots before removal.
                foreach (var pair in _attaches.ToArray().Where(p => p.Value.HostUnit == payload.HostUnit && p.Value.ChildUnit == payload.ChildUnit))
                {
                    if (_attaches.Remove(pair.Key)) cleared.Add(pair.Key);
                }
            }
            else if (payload.HostUnit != 0)
            {
                // 只给主机：清掉涉及该单位的全部附加。
                cleared.AddRange(RemoveUnit(payload.HostUnit));
            }
            else if (payload.ChildUnit != 0)
            {
                // 只给子单位：清掉涉及该单位的全部附加。
                cleared.AddRange(RemoveUnit(payload.ChildUnit));
            }
            else
            {
                cleared.AddRange(ClearAll());
            }
            // Changed is true only when at least one id was actually removed.
            return new BattleUnitAttachMutationResult(cleared.Count > 0, null, cleared);
        }

        // Outside clear mode a host is required; otherwise nothing is stored.
        if (payload.HostUnit == 0)
            return new BattleUnitAttachMutationResult(false, null, System.Array.Empty<string>());

        // 没有子单位、子单位就是主机，或锚点是 pulse 类时视为自然挂型(此时不记录子单位)。
        bool isNaturalAttach = !(payload.ChildUnit != 0 && payload.ChildUnit != payload.HostUnit)
            || IsPulseAnchor(payload.Anchor);

        // Natural attaches drop the child so that only the host is recorded.
        var childUnit = isNaturalAttach ? 0 : payload.ChildUnit;

        // 持续时间解析：自然挂型未给时用默认脉冲 tick；其余取非负显式值，0 表示常驻。
        int resolvedDuration;
        int? ttlUntilTick;
        if (isNaturalAttach)
        {
            // A zero or negative duration becomes 36, so a natural attach always expires; applied
            // at tick 100 it expires at 136.
            resolvedDuration = durationTicks > 0 ? durationTicks : DefaultEventPulseTicks;
            ttlUntilTick = resolvedDuration <= 0 ? null : currentTick + resolvedDuration;
        }
        else
        {
            // A negative duration clamps to 0, which leaves ExpireAtTick null and keeps the attach
            // until it is cleared; 50 ticks at tick 10 gives 60.
            resolvedDuration = System.Math.Max(0, durationTicks);
            ttlUntilTick = resolvedDuration <= 0 ? null : currentTick + resolvedDuration;
        }

        // attach_id 归一/确定性生成：同一输入总得到同一 id，保证 clear 能精确命中。
        var attachId = ResolveAttachId(payload);
        if (string.IsNullOrEmpty(attachId))
        {
            // 没有 id 且组不出确定性组合 => 不挂(否则写一条无法被 clear 命中的幽灵状态)。
            return new BattleUnitAttachMutationResult(false, null, System.Array.Empty<string>());
        }

        var state = new BattleUnitAttachState(
            AttachId: attachId,
            HostUnit: payload.HostUnit,
            ChildUnit: childUnit,
            Anchor: string.IsNullOrWhiteSpace(payload.Anchor)
                ? (isNaturalAttach ? "event_pulse" : "guard")
                : payload.Anchor.Trim(),
            OffsetX: payload.OffsetX,
            OffsetY: payload.OffsetY,
            StartTick: currentTick,
            DurationTicks: resolvedDuration,
            ExpireAtTick: ttlUntilTick,
            IsEventPulse: isNaturalAttach);
        // Reusing an id overwrites the earlier state and restarts its StartTick and expiry.
        _attaches[attachId] = state;
        return new BattleUnitAttachMutationResult(true, state, System.Array.Empty<string>());
    }

    /// <summary>
    /// pulse 类锚点判定；落在此集合视为自然挂型。大小写不敏感。
    /// </summary>
    public static bool IsPulseAnchor(string anchor)
    {
        if (string.IsNullOrWhiteSpace(anchor)) return false;
        // Trimming and lowercasing make " FLASH " count as a pulse anchor.
        return anchor.Trim().ToLowerInvariant() switch
        {
            "pulse" or "event" or "event_pulse" or "burst" or "trigger" or "flash" => true,
            _ => false,
        };
    }

    /// <summary>
    /// 锚点语义→偏移的折算：head/top=-86、foot/ground=+14、left=-42、right=+42，
    /// 其余锚点保持原偏移。
    /// </summary>
    public static (float OffsetX, float OffsetY) ComputeAnchorOffset(string anchor, float offsetX, float offsetY)
    {
        // A null anchor becomes empty and falls through to passthrough; "head" with offsetY 10
        // gives -76.
        var key = (anchor ?? string.Empty).Trim().ToLowerInvariant();
        return key switch
        {
            "head" or "top" => (offsetX, -86f + offsetY),
            "foot" or "ground" => (offsetX, 14f + offsetY),
            "left" => (-42f + offsetX, offsetY),
            "right" => (42f + offsetX, offsetY),
            "front_guard" => (offsetX, offsetY),
            _ => (offsetX, offsetY), // 未识别的锚点 => 原样透传,不丢坐标
        };
    }

    /// <summary>
    /// 显式 attach_id 优先；否则用 HostUnit/ChildUnit/Anchor 三元组拼出确定性 id(前缀 "attach:")。
    /// 没有主机单位时返回空串。
    /// </summary>
    public static string ResolveAttachId(UnitAttachOpPayload payload)
    {
        // An explicit id wins even when HostUnit is 0.
        if (!string.IsNullOrWhiteSpace(payload.AttachId)) return payload.AttachId.Trim();
        if (payload.HostUnit != 0)
        {
            var anchorSegment = string.IsNullOrWhiteSpace(payload.Anchor) ? "guard" : payload.Anchor.Trim();
            return $"attach:{payload.HostUnit}:{payload.ChildUnit}:{anchorSegment}";
        }

        return string.Empty;
    }

    // ---- 查询 / 清理

    public bool TryGetAttach(string attachId, out BattleUnitAttachState state)
    {
        if (string.IsNullOrWhiteSpace(attachId))
        {
            // Callers must check the return value, because state is null here despite its
            // non-nullable type.
            state = null!;
            return false;
        }

        // The lookup id is trimmed to match how ids are stored.
        return _attaches.TryGetValue(attachId.Trim(), out state!);
    }

    /// <summary>按 attach_id 精确清除一个附加状态。</summary>
    public bool RemoveAttach(string attachId)
    {
        if (string.IsNullOrWhiteSpace(attachId)) return false;
        return _attaches.Remove(attachId.Trim());
    }

    /// <summary>
    /// 把当前帧过期的附加项全部清掉(由上游的逻辑 tick 驱动调用),返回被清掉的 id 列表(UI 层做增量重建)。
    /// </summary>
    public IReadOnlyList<string> PruneExpired(int currentTick)
    {
        if (_attaches.Count == 0) return System.Array.Empty<string>();

        var removed = new List<string>();
        // The snapshot allows removal while iterating.
        foreach (var pair in _attaches.ToArray())
        {
            // Whether an entry has expired is decided by the state's IsExpiredAt.
            if (!pair.Value.IsExpiredAt(currentTick)) continue;
            if (_attaches.Remove(pair.Key)) removed.Add(pair.Key);
        }
        return removed;
    }

    /// <summary>当某个单位真正销毁/清场时,把涉及它的附加项全部剔掉(避免残留幽灵状态)。返回被清掉的 id 列表。</summary>
    public IReadOnlyList<string> RemoveUnit(int unitId)
    {
        if (unitId == 0 || _attaches.Count == 0) return System.Array.Empty<string>();

        var removed = new List<string>();
        foreach (var pair in _attaches.ToArray())
        {
            // Which entries match is decided by the state's InvolvesUnit.
            if (!pair.Value.InvolvesUnit(unitId)) continue;
            if (_attaches.Remove(pair.Key)) removed.Add(pair.Key);
        }
        return removed;
    }

    /// <summary>清空全部附加状态(上游清场 / 场景重建时跟随清,防跨场景残留)。返回被清掉的 id 列表。</summary>
    public IReadOnlyList<string> ClearAll()
    {
        if (_attaches.Count == 0) return System.Array.Empty<string>();

        // The keys are copied before Clear so the returned array still holds the removed ids.
        var removed = _attaches.Keys.ToArray();
        _attaches.Clear();
        return removed;
    }
}
