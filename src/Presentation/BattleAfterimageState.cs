/*
 * Keeps fading afterimage snapshots and per-unit dash trail sessions on a clock that only Tick
 * advances. Callers use the static ShouldSpawn checks to decide whether a move qualifies,
 * BeginDashTrail to open or extend a unit's session, and TrySpawn to add throttled snapshots. Tick
 * ages and fades the snapshots and drops expired snapshots and sessions, reporting their ids. The
 * snapshot list, per-unit throttle cursors and session map are shared state that every mutating
 * method keeps in step, and each removal hands back ids so a renderer can drop the matching
 * visuals.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// 移位残影（Dash/Afterimage）：固定步频生成快照、解算阶段统一 Tick 衰减、**硬上限 + LRU 级最老出队**。
/// 帧间不依赖墙钟。
/// </summary>
public sealed class BattleDashTrailSession
{
    /// <summary>
    /// Key of the session in the state's trail map; BeginDashTrail never creates a session for unit
    /// 0.
    /// </summary>
    public required int UnitId { get; init; }

    /// <summary>移位持续期间写入每帧残影的样式，默认 Dash。</summary>
    public required BattleAfterimageStyle Style { get; set; }

    /// <summary>临时状态截止时间（与 <see cref="BattleAfterimageState.ClockSeconds"/> 同一时钟）。</summary>
    public required double ExpireAtSec { get; set; }

    /// <summary>用于距离门槛判断的展示坐标；位移锚手动设定时可刷新。</summary>
    public Pan10Point? LastSampledPos { get; set; }
}

/// <summary>残影状态容器（建议每个 Unit 配对独占一个实例，避免 LRU 跨 Unit 回收误杀）。</summary>
public sealed class BattleAfterimageState
{
    /// <summary>
    /// Global cap on live snapshots; the constructor raises values below 1 to 1 and clamps the
    /// per-unit cap so it never exceeds this.
    /// </summary>
    public const int DefaultMaxTotalAfterimages = 48;
    public const int DefaultMaxPerUnitAfterimages = 12;

    /// <summary>同单位两次快照最小间距（世界像素）。</summary>
    public const float DefaultMinSpawnDistancePx = 28f;

    /// <summary>同单位两次快照最小时间间隔（秒），与距离门槛取**或**关系。</summary>
    public const double DefaultMinSpawnIntervalSec = 0.03;

    /// <summary>整次直线位移跨度至少达到该距离才视为有效移位（长距离覆盖）。</summary>
    public const float DefaultMinDashMoveDistancePx = 40f;

    /// <summary>直线位移的最小**平均**速度（像素/秒），用于过滤过慢平移。</summary>
    public const float DefaultMinDashSpeedPxPerSec = 220f;

    /// <summary>
    /// Lifetimes used when TrySpawn gets no usable lifetime; any style other than Flash or MultiHit
    /// falls back to the Dash value.
    /// </summary>
    public const double DefaultDashLifetimeSec = 0.22;
    public const double DefaultFlashLifetimeSec = 0.30;
    public const double DefaultMultiHitLifetimeSec = 0.25;

    /// <summary>
    /// Starting alphas chosen by style on the same fallback rule as the lifetimes.
    /// </summary>
    public const float DefaultDashInitialAlpha = 0.58f;
    public const float DefaultFlashInitialAlpha = 0.72f;
    public const float DefaultMultiHitInitialAlpha = 0.64f;

    /// <summary>
    /// Starts at 0 and moves only in Tick, so session expiry and throttle timestamps are measured
    /// in accumulated tick time.
    /// </summary>
    private double _clockSec;
    /// <summary>
    /// Append order equals spawn order, so index 0 is the oldest snapshot; both eviction paths
    /// depend on this.
    /// </summary>
    private readonly List<BattleAfterimageEntry> _entries = new();
    /// <summary>
    /// Last successful spawn per unit, used for throttling; it outlives its snapshots and is
    /// removed only by ClearUnit or ClearAll.
    /// </summary>
    private readonly Dictionary<int, UnitSpawnCursor> _lastSpawns = new();
    /// <summary>
    /// At most one trail session per unit id.
    /// </summary>
    private readonly Dictionary<int, BattleDashTrailSession> _dashTrails = new();
    /// <summary>
    /// Ids start at 1 and only increase, so an instance never reuses an id.
    /// </summary>
    private long _nextId = 1L;

    public BattleAfterimageState(
        int maxTotalAfterimages = DefaultMaxTotalAfterimages,
        int maxPerUnitAfterimages = DefaultMaxPerUnitAfterimages,
        float minSpawnDistancePx = DefaultMinSpawnDistancePx,
        double minSpawnIntervalSec = DefaultMinSpawnIntervalSec)
    {
        // Bad arguments are corrected rather than rejected: a total of 0 becomes 1, a per-unit cap
        // of 20 with a total of 8 becomes 8, and a NaN or negative distance or interval reverts to
        // its default.
        MaxTotalAfterimages = Math.Max(1, maxTotalAfterimages);
        MaxPerUnitAfterimages = Math.Clamp(maxPerUnitAfterimages, 1, MaxTotalAfterimages);
        MinSpawnDistancePx = float.IsFinite(minSpawnDistancePx) && minSpawnDistancePx >= 0f
            ? minSpawnDistancePx
            : DefaultMinSpawnDistancePx;
        MinSpawnIntervalSec = double.IsFinite(minSpawnIntervalSec) && minSpawnIntervalSec >= 0d
            ? minSpawnIntervalSec
            : DefaultMinSpawnIntervalSec;
    }

    public int MaxTotalAfterimages { get; }
    public int MaxPerUnitAfterimages { get; }
    public float MinSpawnDistancePx { get; }
    public double MinSpawnIntervalSec { get; }
    public double ClockSeconds => _clockSec;
    public int ActiveCount => _entries.Count;
    /// <summary>调试/验收用：当前活跃移位轨迹条数。</summary>
    public int ActiveTrailCount => _dashTrails.Count;
    /// <summary>
    /// 是否仍需逐帧推进生命周期：残影快照与 <see cref="_dashTrails"/> 任一仍有工作即为真（与 <see cref="Tick"/> 每帧行为对齐）。
    /// </summary>
    public bool HasActiveWork => _entries.Count > 0 || _dashTrails.Count > 0;

    /// <summary>
    /// Exposes the live list itself, which TrySpawn, Tick and the Clear methods change in place.
    /// </summary>
    public IReadOnlyList<BattleAfterimageEntry> ActiveEntries => _entries;

    public IReadOnlyCollection<BattleDashTrailSession> ActiveDashTrails => _dashTrails.Values;

    /// <summary>
    /// 判定一段**直线**水平/竖直位移是否应进入「移位残影」链路（忽略返程段与超慢移动）。
    /// </summary>
    public static bool ShouldSpawnForLinearMove(
        float fromX, float fromY,
        float toX, float toY,
        int moveTicks,
        bool isReturnHome = false)
    {
        // Checks run in order: return legs, non-finite input, distance, then average speed. For
        // example, 120 px over 30 ticks is 0.5 s, or 240 px/s, so it qualifies; over 40 ticks it
        // is 180 px/s and fails, and 39 px fails whatever the ticks.
        if (isReturnHome)
        {
            return false;
        }

        if (!float.IsFinite(fromX) || !float.IsFinite(fromY) || !float.IsFinite(toX) || !float.IsFinite(toY))
        {
            return false;
        }

        var from = new Pan10Point(fromX, fromY);
        var to = new Pan10Point(toX, toY);
        var dist = from.DistanceTo(to);
        if (dist < DefaultMinDashMoveDistancePx)
        {
            return false;
        }

        // Zero or negative tick counts count as instantaneous, so distance alone decides.
        if (moveTicks <= 0)
        {
            return true;
        }

        var simSec = moveTicks / 60d;
        var speed = dist / Math.Max(0.0001, simSec);
        return speed >= DefaultMinDashSpeedPxPerSec;
    }

    /// <summary>
    /// 对多段 Pan10 关键帧（水平翻面多点表现）：若任意相邻段满足 **世界坐标** 直线速度门槛则允许残影；
    /// <paramref name="totalSpanTicks"/> 为最小/最大有效 Tick 跨度，供生命周期缩放使用。
    /// </summary>
    public static bool ShouldSpawnForKeyframeMove(
        IReadOnlyList<Pan10MoveKeyframe> keys,
        out int totalSpanTicks)
    {
        totalSpanTicks = 0;
        if (keys == null || keys.Count < 2)
        {
            return false;
        }

        // Min and max are tracked over every key, so keys need not be sorted; ticks 0, 10, 5 give
        // a span of 10.
        var minT = keys[0].Tick;
        var maxT = keys[0].Tick;
        var anySegmentQualifies = false;
        for (var i = 1; i < keys.Count; i++)
        {
            var a = keys[i - 1];
            var b = keys[i];
            if (b.Tick < minT)
            {
                minT = b.Tick;
            }

            if (b.Tick > maxT)
            {
                maxT = b.Tick;
            }

            // A segment whose tick goes backwards gets 0 ticks and so qualifies on distance alone.
            var segTicks = Math.Max(0, b.Tick - a.Tick);
            // After one segment qualifies, later segments are not tested, but the loop keeps
            // running to finish the tick span.
            if (!anySegmentQualifies && ShouldSpawnForLinearMove(a.X, a.Y, b.X, b.Y, segTicks))
            {
                anySegmentQualifies = true;
            }
        }

        totalSpanTicks = Math.Max(0, maxT - minT);
        return anySegmentQualifies;
    }

    public static double ResolveDefaultLifetimeSec(BattleAfterimageStyle style)
    {
        return style switch
        {
            BattleAfterimageStyle.Flash => DefaultFlashLifetimeSec,
            BattleAfterimageStyle.MultiHit => DefaultMultiHitLifetimeSec,
            _ => DefaultDashLifetimeSec,
        };
    }

    public static float ResolveDefaultInitialAlpha(BattleAfterimageStyle style)
    {
        return style switch
        {
            BattleAfterimageStyle.Flash => DefaultFlashInitialAlpha,
            BattleAfterimageStyle.MultiHit => DefaultMultiHitInitialAlpha,
            _ => DefaultDashInitialAlpha,
        };
    }

    /// <summary>
    /// Linear scan over every snapshot, called once per loop pass in TrySpawn's per-unit eviction.
    /// </summary>
    public int GetUnitActiveCount(int unitId)
    {
        var n = 0;
        for (var i = 0; i < _entries.Count; i++)
        {
            if (_entries[i].UnitId == unitId)
            {
                n++;
            }
        }

        return n;
    }

    /// <summary>开始一段临时移位状态；直至 <paramref name="durationSec"/> 内持续采样残影（见 <see cref="Tick"/> 自动消逝）。</summary>
    public void BeginDashTrail(
        int unitId,
        double durationSec,
        BattleAfterimageStyle style = BattleAfterimageStyle.Dash,
        Pan10Point? initialPos = null)
    {
        if (unitId == 0)
        {
            return;
        }

        // Durations are capped at 10 s; non-finite or non-positive values use the Dash lifetime
        // instead.
        var sec = double.IsFinite(durationSec) && durationSec > 0d
            ? Math.Min(durationSec, 10d)
            : DefaultDashLifetimeSec;
        var expire = _clockSec + sec;
        // Re-beginning overwrites the style but only ever extends expiry: at clock 1.0 with an
        // expiry of 1.5, a 0.2 s request yields 1.2, so 1.5 is kept.
        if (_dashTrails.TryGetValue(unitId, out var existing))
        {
            existing.Style = style;
            existing.ExpireAtSec = Math.Max(existing.ExpireAtSec, expire);
            if (initialPos is { } p && p.IsFinite)
            {
                existing.LastSampledPos = p;
            }
        }
        else
        {
            _dashTrails[unitId] = new BattleDashTrailSession
            {
                UnitId = unitId,
                Style = style,
                ExpireAtSec = expire,
                LastSampledPos = initialPos is { } p && p.IsFinite ? p : null,
            };
        }
    }

    public bool HasActiveDashTrail(int unitId) => _dashTrails.ContainsKey(unitId);

    public void EndDashTrail(int unitId) => _dashTrails.Remove(unitId);

    /// <summary>
    /// 尝试写入一条快照；若违反节流（时间+距离），则不写、<paramref name="spawned"/> 为 null。
    /// </summary>
    public bool TrySpawn(
        int unitId,
        float x,
        float y,
        float scaleX,
        float scaleY,
        int zIndex,
        BattleAfterimageStyle style,
        out BattleAfterimageEntry? spawned,
        out IReadOnlyList<long> evictedIds,
        double? lifetimeSec = null,
        float? initialAlpha = null,
        bool bypassThrottle = false)
    {
        // Outputs are set first so every early return reports no snapshot and no evictions.
        spawned = null;
        evictedIds = Array.Empty<long>();

        if (unitId == 0 || !float.IsFinite(x) || !float.IsFinite(y))
        {
            return false;
        }

        var sample = new Pan10Point(x, y);
        // A spawn needs both enough elapsed time and enough distance since the unit's last spawn:
        // dt 0.05 s with 20 px moved is rejected on distance. A unit with no cursor, or a bypassed
        // call, skips this check, but the cursor is still updated below.
        if (!bypassThrottle && _lastSpawns.TryGetValue(unitId, out var cursor))
        {
            var dt = _clockSec - cursor.SpawnedAtSec;
            var dist = cursor.Pos.DistanceTo(sample);
            if (dt < MinSpawnIntervalSec || dist < MinSpawnDistancePx)
            {
                return false;
            }
        }

        // Scales that are near zero or non-finite become 1; negative scales keep their sign.
        var sx = float.IsFinite(scaleX) && MathF.Abs(scaleX) > 1e-4f ? scaleX : 1f;
        var sy = float.IsFinite(scaleY) && MathF.Abs(scaleY) > 1e-4f ? scaleY : 1f;
        // Lifetimes at or below 1e-4 s or non-finite fall back to the style default, so Tick never
        // divides by a zero lifetime.
        var life = lifetimeSec.HasValue && double.IsFinite(lifetimeSec.Value) && lifetimeSec.Value > 1e-4
            ? lifetimeSec.Value
            : ResolveDefaultLifetimeSec(style);
        // A supplied alpha is clamped to 0.05–1; a missing or non-finite one uses the style
        // default.
        var alpha = initialAlpha.HasValue && float.IsFinite(initialAlpha.Value)
            ? Math.Clamp(initialAlpha.Value, 0.05f, 1f)
            : ResolveDefaultInitialAlpha(style);

        List<long>? evicted = null;
        // The per-unit cap evicts this unit's own oldest snapshots first, making room for the new
        // one.
        while (GetUnitActiveCount(unitId) >= MaxPerUnitAfterimages)
        {
            var oldest = FindOldestIndexForUnit(unitId);
            if (oldest < 0)
            {
                break;
            }

            evicted ??= new List<long>();
            evicted.Add(_entries[oldest].Id);
            _entries.RemoveAt(oldest);
        }

        // The global cap then evicts index 0, which may belong to another unit; this is why the
        // class summary advises one instance per unit.
        while (_entries.Count >= MaxTotalAfterimages)
        {
            evicted ??= new List<long>();
            evicted.Add(_entries[0].Id);
            _entries.RemoveAt(0);
        }

        var entry = new BattleAfterimageEntry
        {
            Id = _nextId,
            UnitId = unitId,
            X = x,
            Y = y,
            ScaleX = sx,
            ScaleY = sy,
            ZIndex = zIndex,
            Style = style,
            InitialAlpha = alpha,
            LifetimeSec = life,
            ElapsedSec = 0d,
            CurrentAlpha = alpha,
        };
        _nextId++;
        _entries.Add(entry);
        // The throttle cursor moves only on a successful spawn, so rejected samples never reset
        // the spacing.
        _lastSpawns[unitId] = new UnitSpawnCursor(sample, _clockSec);
        // Keeps an active session's sampled position in line with the last snapshot actually
        // written.
        if (_dashTrails.TryGetValue(unitId, out var dash))
        {
            dash.LastSampledPos = sample;
        }

        spawned = entry;
        evictedIds = evicted ?? (IReadOnlyList<long>)Array.Empty<long>();
        return true;
    }

    /// <summary>
    /// 推进衰减；在固定 60Hz 解算步之后调用。生命周期（百分比）= <c>1 - clamp(Elapsed/Life)</c>，
    /// 透明度（百分比）= 上述再 **²（double）**，与 <see cref="BattleAfterimageEntry.InitialAlpha"/> 相乘得渲染 alpha。
    /// </summary>
    public BattleAfterimageTickResult Tick(double deltaSeconds)
    {
        // A non-finite or non-positive delta counts as 0: the clock stays put and alphas are
        // recomputed unchanged.
        var dt = double.IsFinite(deltaSeconds) && deltaSeconds > 0d ? deltaSeconds : 0d;
        _clockSec += dt;

        List<long>? expired = null;
        // Iterating backwards lets RemoveAt run without skipping the next entry.
        for (var i = _entries.Count - 1; i >= 0; i--)
        {
            var e = _entries[i];
            e.ElapsedSec += dt;
            if (e.ElapsedSec >= e.LifetimeSec)
            {
                expired ??= new List<long>();
                expired.Add(e.Id);
                _entries.RemoveAt(i);
                continue;
            }

            // Example: lifetime 0.22 s and elapsed 0.11 s give progress 0.5, squared 0.25, so a
            // Dash snapshot renders at 0.58 × 0.25 = 0.145.
            var lifeProg = Math.Clamp(1d - (e.ElapsedSec / e.LifetimeSec), 0d, 1d);
            var squaredAlpha = lifeProg * lifeProg;
            e.CurrentAlpha = e.InitialAlpha * (float)squaredAlpha;
        }

        List<int>? dashRemoved = null;
        if (_dashTrails.Count > 0)
        {
            // Expired keys are collected first because removing from a Dictionary while
            // enumerating it throws.
            foreach (var kv in _dashTrails)
            {
                // Expiry is inclusive: a session is removed on the tick its clock reaches
                // ExpireAtSec.
                if (_clockSec >= kv.Value.ExpireAtSec)
                {
                    dashRemoved ??= new List<int>();
                    dashRemoved.Add(kv.Key);
                }
            }

            if (dashRemoved is not null)
            {
                for (var j = 0; j < dashRemoved.Count; j++)
                {
                    _dashTrails.Remove(dashRemoved[j]);
                }
            }
        }

        return new BattleAfterimageTickResult(
            _entries,
            expired ?? (IReadOnlyList<long>)Array.Empty<long>(),
            dashRemoved ?? (IReadOnlyList<int>)Array.Empty<int>());
    }

    /// <summary>移除指定单位的节流光标、移位轨迹与残影快照。</summary>
    public IReadOnlyList<long> ClearUnit(int unitId)
    {
        // Dropping the cursor means the unit's next TrySpawn is not throttled.
        _lastSpawns.Remove(unitId);
        _dashTrails.Remove(unitId);
        if (_entries.Count == 0)
        {
            return Array.Empty<long>();
        }

        List<long>? removed = null;
        for (var i = _entries.Count - 1; i >= 0; i--)
        {
            if (_entries[i].UnitId != unitId)
            {
                continue;
            }

            removed ??= new List<long>();
            removed.Add(_entries[i].Id);
            _entries.RemoveAt(i);
        }

        return removed ?? (IReadOnlyList<long>)Array.Empty<long>();
    }

    public IReadOnlyList<long> ClearAll()
    {
        _lastSpawns.Clear();
        _dashTrails.Clear();
        if (_entries.Count == 0)
        {
            return Array.Empty<long>();
        }

        // Ids are returned in list order, oldest first.
        var copy = new List<long>(_entries.Count);
        for (var i = 0; i < _entries.Count; i++)
        {
            copy.Add(_entries[i].Id);
        }

        _entries.Clear();
        return copy;
    }

    /// <summary>
    /// The first match is the unit's oldest snapshot because entries are appended in spawn order;
    /// -1 means the unit has none.
    /// </summary>
    private int FindOldestIndexForUnit(int unitId)
    {
        for (var i = 0; i < _entries.Count; i++)
        {
            if (_entries[i].UnitId == unitId)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Position and clock time of a unit's last accepted spawn, compared against each new sample in
    /// TrySpawn.
    /// </summary>
    private readonly struct UnitSpawnCursor
    {
        public UnitSpawnCursor(Pan10Point pos, double spawnedAtSec)
        {
            Pos = pos;
            SpawnedAtSec = spawnedAtSec;
        }

        public Pan10Point Pos { get; }
        public double SpawnedAtSec { get; }
    }
}
