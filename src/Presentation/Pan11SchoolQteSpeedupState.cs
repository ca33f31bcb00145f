/*
 * Keeps client-side battle UI state for four things, each keyed by unit number: school resource
 * gauges, one active QTE prompt, per-unit animation speed multipliers, and per-unit HuanMo form
 * states. Network ops and frame snapshots feed these collections through the Apply methods. Each
 * Apply method returns a result record describing what changed, so the caller can hide, show or
 * animate the matching visuals. Advance counts the timed entries down in real seconds and drops
 * the ones that expire. Gauge ops that repeat within one tick are merged using a per-key (session,
 * tick) record, and BeginTimelineSession bumps the session so that older records stop matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// PAN11 客户端侧「流派数值 UI」纯状态。
/// </summary>
public sealed class Pan11SchoolQteSpeedupState
{
    /// <summary>与帧 tick 换算同源（约 60 tick/s）。</summary>
    public const double TicksPerSecond = 60.0;

    /// <summary>QTE 包未给出窗口时使用的默认窗口（ticks）。</summary>
    public const int DefaultQteWindowTicks = 60;

    /// <summary>加速/减速倍率下限。</summary>
    public const float MinSpeedupRate = 0.25f;
    /// <summary>加速/减速倍率上限。</summary>
    public const float MaxSpeedupRate = 4.0f;
    /// <summary>默认无加速。</summary>
    public const float DefaultSpeedupRate = 1.0f;

    /// <summary>九黎城 sect。</summary>
    public const string JiuLiSchoolKey = "jiulicheng";
    /// <summary>SchoolGaugeOp.Mode = jiuli_combo</summary>
    public const string JiuLiComboMode = "jiuli_combo";
    /// <summary>SchoolGaugeOp.Mode = jiuli_action_count</summary>
    public const string JiuLiActionCountMode = "jiuli_action_count";
    /// <summary>九黎连击资源名</summary>
    public const string JiuLiComboResourceName = "九黎连击";
    /// <summary>九黎连击次数的 extraData key</summary>
    public const string JiuLiComboCountExtraKey = "九黎连击次数";
    /// <summary>「连击」标签</summary>
    public const string JiuLiComboLabel = "连击";

    /// <summary>黎魂出手计数 extraData key</summary>
    public const string JiuLiActionCountExtraKey = "黎魂决定次数";
    /// <summary>黎魂出手状态 3</summary>
    public const string JiuLiActionCountStatus3 = "黎魂出手3";
    /// <summary>黎魂出手状态 2</summary>
    public const string JiuLiActionCountStatus2 = "黎魂出手2";
    /// <summary>「出手」标签</summary>
    public const string JiuLiActionCountLabel = "出手";
    /// <summary>回合数 key 后缀</summary>
    public const string RemainingTurnsExtraKeySuffix = "_回合";

    /// <summary>
    /// One entry per normalized key. Jiu-Li gauges ignore the resource id, so each unit has at most
    /// one combo gauge and one action-count gauge per school key.
    /// </summary>
    private readonly Dictionary<Pan11SchoolGaugeKey, Pan11SchoolGaugeEntry> _gauges = new();
    /// <summary>
    /// At most one speedup per unit. A new op replaces the old entry rather than multiplying its
    /// rate with the new one.
    /// </summary>
    private readonly Dictionary<int, Pan11UnitSpeedupEntry> _speedups = new();
    private readonly Dictionary<int, Pan11HuanMoEntry> _huanMoStates = new();
    /// <summary>
    /// At most one QTE prompt exists at a time. A new prompt always replaces it, whatever its id.
    /// </summary>
    private Pan11QtePromptEntry? _activeQte;
    /// <summary>
    /// Written only when an op creates or overwrites a gauge entry, never by snapshots. It is
    /// cleared when snapshots replace everything, and per key in ClearUnit.
    /// </summary>
    private readonly Dictionary<Pan11SchoolGaugeKey, (int session, int tick)> _lastGaugeSessionTick = new();
    /// <summary>
    /// Only ever incremented, and not reset by ClearAll, so every prompt created over the object's
    /// lifetime gets a distinct generation.
    /// </summary>
    private long _qteGeneration;
    /// <summary>
    /// Only ever incremented. Both HuanMo ops and stance snapshots draw from it, so each new HuanMo
    /// entry is numbered after every earlier one.
    /// </summary>
    private long _huanMoSequence;
    /// <summary>
    /// Compared against the session stored in _lastGaugeSessionTick. Ticks restart per timeline, so
    /// without this a tick number from an old timeline would count as a same-tick duplicate.
    /// </summary>
    private int _timelineSessionId;

    /// <summary>当前 QTE 提示；null 表示无。</summary>
    public Pan11QtePromptEntry? ActiveQte => _activeQte;

    /// <summary>PAN11 下发的流派资源条。</summary>
    public IReadOnlyCollection<Pan11SchoolGaugeEntry> ActiveGauges => _gauges.Values.ToArray();

    /// <summary>按战斗单位挂接的加速策略（Unit/Actor/Model 与 Fx/Effect 可拆分）。</summary>
    public IReadOnlyDictionary<int, Pan11UnitSpeedupEntry> ActiveSpeedups => _speedups;
    /// <summary>按战斗单位挂接的幻魔 / 变身形态状态。</summary>
    public IReadOnlyDictionary<int, Pan11HuanMoEntry> ActiveHuanMoStates => _huanMoStates;

    /// <summary>是否存在任一可见的九黎连击条。</summary>
    public bool HasActiveJiuLiCombo => _gauges.Values.Any(g => g.Mode == Pan11SchoolGaugeMode.JiuLiCombo && g.Visible && g.Value > 0);

    /// <summary>是否存在任一可见的九黎出手计数条。</summary>
    public bool HasActiveJiuLiActionCount => _gauges.Values.Any(g => g.Mode == Pan11SchoolGaugeMode.JiuLiActionCount && g.Visible && g.Value > 0);

    /// <summary>是否有任一倒计时仍在跑（QTE / 加速有限时长 / 幻魔有限时长）。</summary>
    public bool HasAnyActiveTimer =>
        _activeQte != null || _speedups.Values.Any(s => !s.IsIndefinite) || _huanMoStates.Values.Any(h => !h.IsIndefinite);

    /// <summary>任意可见内容（任一条 / QTE / 加速 / 幻魔）。</summary>
    public bool HasAnyActiveVisual =>
        _gauges.Values.Any(g => g.Visible) || _activeQte != null || _speedups.Count > 0 || _huanMoStates.Count > 0;

    /// <summary>开始新的时间线会话，使 <see cref="_lastGaugeSessionTick"/> 中的旧记录不再视为同帧重复。</summary>
    public void BeginTimelineSession() => _timelineSessionId++;

    /// <summary>
    /// 解析 <c>SchoolGaugeOp.Mode</c> 字符串到枚举；未识别时再按 hudWidget 判断，仍未识别视为 generic。
    /// </summary>
    public static Pan11SchoolGaugeMode ParseGaugeMode(string? mode, string? schoolKey = null, string? hudWidget = null)
    {
        // Comparison ignores case and surrounding spaces, so " JIULI_COMBO " yields JiuLiCombo. A
        // null mode becomes empty and falls through to the widget check.
        var s = (mode ?? string.Empty).Trim().ToLowerInvariant();
        if (s == JiuLiComboMode) return Pan11SchoolGaugeMode.JiuLiCombo;
        if (s == JiuLiActionCountMode) return Pan11SchoolGaugeMode.JiuLiActionCount;

        // The HUD widget name is matched against the same mode strings and is only consulted when
        // the mode string matched nothing. Anything else, including both values being null, gives
        // Generic.
        var hw = (hudWidget ?? string.Empty).Trim().ToLowerInvariant();
        if (hw == JiuLiComboMode) return Pan11SchoolGaugeMode.JiuLiCombo;
        if (hw == JiuLiActionCountMode) return Pan11SchoolGaugeMode.JiuLiActionCount;
        return Pan11SchoolGaugeMode.Generic;
    }

    /// <summary>
    /// 解析 <c>WarAnimSpeedupOp.Scope</c> 到枚举；空值默认 both。
    /// </summary>
    public static Pan11SpeedupScope ParseSpeedupScope(string? scope)
    {
        // Null, empty and whitespace all mean Both. Unrecognized text such as "fxx" also falls to
        // Both through the discard arm below.
        if (string.IsNullOrWhiteSpace(scope)) return Pan11SpeedupScope.Both;
        return scope.Trim().ToLowerInvariant() switch
        {
            "unit" or "actor" or "model" => Pan11SpeedupScope.Unit,
            "fx" or "effect" => Pan11SpeedupScope.Fx,
            _ => Pan11SpeedupScope.Both,
        };
    }

    /// <summary>
    /// Turns a scope back into the lowercase token that ParseSpeedupScope accepts. Parsing "actor"
    /// gives Unit, which formats as "unit", so aliases collapse to one token per scope.
    /// </summary>
    public static string FormatSpeedupScope(Pan11SpeedupScope scope) => scope switch
    {
        Pan11SpeedupScope.Unit => "unit",
        Pan11SpeedupScope.Fx => "fx",
        _ => "both",
    };

    /// <summary>
    /// 把上游下发的速度倍率（NaN / &lt;= 0 视为非法）夹到 <see cref="MinSpeedupRate"/>..<see cref="MaxSpeedupRate"/>。
    /// </summary>
    public static float SanitizeSpeedupRate(float rate) =>
        !float.IsFinite(rate) || rate <= 0f ? DefaultSpeedupRate : Math.Clamp(rate, MinSpeedupRate, MaxSpeedupRate);

    /// <summary>
    /// PAN11 <c>SchoolGaugeOp</c> 的应用入口。
    /// 同一会话、同一条目、同一 tick 的重复下发原地更新，值与可见性完全相同时报告为未变化。
    /// </summary>
    public Pan11SchoolGaugeUpdateResult ApplySchoolGaugeOp(SchoolGaugeOpPayload? payload, int tick)
    {
        // Unit number 0 is treated as "no unit": the op is ignored and the default result is
        // returned.
        if (payload is null || payload.Unit == 0) return default;
        var mode = ParseGaugeMode(payload.Mode, payload.SchoolKey);
        // Jiu-Li modes turn an empty or alias school key into the canonical key, so differently
        // spelled payloads map to the same gauge key.
        var schoolKey = NormalizeSchoolKey(payload.SchoolKey, mode);
        var resource = (payload.ResourceId ?? string.Empty).Trim();
        var key = BuildGaugeKey(payload.Unit, mode, schoolKey, resource);
        // Negative values are clamped to 0 and hidden from the Jiu-Li "active" checks, which
        // require Value > 0.
        var value = Math.Max(0, payload.Value);
        // A missing or non-positive max falls back to 5 for the action count and to 100 for every
        // other mode. For example, MaxValue 0 on an action-count op gives a max of 5.
        var maxValue = payload.MaxValue > 0 ? payload.MaxValue : (mode == Pan11SchoolGaugeMode.JiuLiActionCount ? 5 : 100);
        var visible = payload.Visible;
        var immediate = payload.Immediate == true;
        var label = (payload.Label ?? string.Empty).Trim();

        // A duplicate means the same key was last written in this session at this exact tick. Ops
        // from earlier ticks or sessions always take the create path below.
        var dupSameTick = _lastGaugeSessionTick.TryGetValue(key, out var ev)
                          && ev.session == _timelineSessionId
                          && ev.tick == tick;
        if (_gauges.TryGetValue(key, out var existing) && dupSameTick)
        {
            // Only Value and Visible decide "same". Label, max or sub-value changes within the
            // tick are still stored but reported with the changed flag false.
            var same = existing.Value == value && existing.Visible == visible;
            // Empty label or resource id in the repeat keep the earlier non-empty ones, and a null
            // sub-value keeps the old sub-value. The session/tick record already matches, so it is
            // not rewritten.
            var updated = existing with
            {
                Value = value,
                MaxValue = maxValue,
                Label = string.IsNullOrEmpty(label) ? existing.Label : label,
                Visible = visible,
                ResourceId = string.IsNullOrEmpty(resource) ? existing.ResourceId : resource,
                SubValue = payload.SubValue ?? existing.SubValue,
                LastTick = tick,
                LastSource = Pan11GaugeSource.SchoolGaugeOp,
            };
            _gauges[key] = updated;
            if (same)
            {
                // Both duplicate results pass true for the last flag and false for the fourth, so
                // a same-tick repeat never asks for the non-immediate show. Only the third flag
                // differs: it is true when value or visibility moved.
                return new Pan11SchoolGaugeUpdateResult(true, true, false, false, true, updated);
            }
            return new Pan11SchoolGaugeUpdateResult(true, true, true, false, true, updated);
        }

        // This path replaces any existing entry completely, including its label and resource id,
        // even if the key was seen on an earlier tick.
        var added = new Pan11SchoolGaugeEntry(
            payload.Unit, mode, schoolKey, value, maxValue, label, visible, resource,
            payload.SubValue, tick, Pan11GaugeSource.SchoolGaugeOp);
        _gauges[key] = added;
        _lastGaugeSessionTick[key] = (_timelineSessionId, tick);
        // The fourth flag is set only for a visible, non-immediate gauge with a positive value.
        // For example, Visible with Value 3 and Immediate null gives true, while Immediate true
        // gives false with the last flag true.
        return new Pan11SchoolGaugeUpdateResult(true, false, true, !immediate && visible && value > 0, immediate, added);
    }

    /// <summary>
    /// Maps older resource messages onto the same gauge table through the HUD widget name. Only the
    /// two Jiu-Li widgets are accepted.
    /// </summary>
    public Pan11SchoolGaugeUpdateResult ApplyLegacyResourceGauge(
        int unit, string hudWidget, int value, int maxValue, int tick, string? resourceId = null)
    {
        // A blank widget name, unit 0 or an unrecognized widget (Generic mode) returns the default
        // result and leaves state untouched.
        if (unit == 0 || string.IsNullOrWhiteSpace(hudWidget)) return default;
        var mode = ParseGaugeMode(null, null, hudWidget);
        if (mode == Pan11SchoolGaugeMode.Generic) return default;
        var schoolKey = NormalizeSchoolKey(null, mode);
        var key = BuildGaugeKey(unit, mode, schoolKey, resourceId);
        var v = Math.Max(0, value);
        var m = maxValue > 0 ? maxValue : (mode == Pan11SchoolGaugeMode.JiuLiActionCount ? 5 : 100);
        // Legacy messages carry no visibility, so a value of 0 hides the gauge and any positive
        // value shows it.
        var visible = v > 0;
        var dupSameTick = _lastGaugeSessionTick.TryGetValue(key, out var ev)
                          && ev.session == _timelineSessionId
                          && ev.tick == tick;
        if (_gauges.TryGetValue(key, out var existing) && dupSameTick)
        {
            // Within the same session and tick, an entry written by a SchoolGaugeOp wins over the
            // legacy message, and an equal value is a no-op. Otherwise control falls through and
            // the legacy value overwrites the entry.
            if (existing.LastSource == Pan11GaugeSource.SchoolGaugeOp || existing.Value == v)
            {
                return new Pan11SchoolGaugeUpdateResult(true, true, false, false, true, existing);
            }
        }

        // The entry is rebuilt from scratch, so any label, sub-value or resource id set earlier by
        // a SchoolGaugeOp is dropped. Combo gauges get the fixed combo label, and action counts
        // get an empty label.
        var added = new Pan11SchoolGaugeEntry(
            unit, mode, schoolKey, v, m,
            mode == Pan11SchoolGaugeMode.JiuLiCombo ? JiuLiComboLabel : string.Empty,
            visible, (resourceId ?? string.Empty).Trim(), null, tick, Pan11GaugeSource.LegacyResourceOp);
        _gauges[key] = added;
        _lastGaugeSessionTick[key] = (_timelineSessionId, tick);
        return new Pan11SchoolGaugeUpdateResult(true, false, true, visible, false, added);
    }

    /// <summary>
    /// PAN11 <c>BattleInfoFrameDto.SchoolGaugeSnapshots</c> 直接同步：
    /// 按 (unit / school / resource) 覆盖；replaceAll 时未在快照里出现的条目会被删除并返回。
    /// </summary>
    public Pan11SchoolGaugeSnapshotResult ApplySchoolGaugeSnapshots(IEnumerable<BattleSchoolGaugeSnapshotDto>? snapshots, bool replaceAll)
    {
        // Snapshots are collected first so that later items win over earlier items with the same
        // key, and so that the hidden set can be found before the table is touched.
        var newValues = new Dictionary<Pan11SchoolGaugeKey, Pan11SchoolGaugeEntry>();
        if (snapshots != null)
        {
            foreach (var s in snapshots)
            {
                if (s == null || s.UnitNumber == 0) continue;
                var mode = ParseGaugeMode(s.Mode, s.SchoolKey);
                var schoolKey = NormalizeSchoolKey(s.SchoolKey, mode);
                var resource = (s.ResourceId ?? string.Empty).Trim();
                var key = BuildGaugeKey(s.UnitNumber, mode, schoolKey, resource);
                // Snapshot entries use tick -1 and record no session/tick, so a later op at any
                // tick takes the create path. The max falls back to 100 for every mode here,
                // including action counts.
                newValues[key] = new Pan11SchoolGaugeEntry(
                    s.UnitNumber, mode, schoolKey,
                    Math.Max(0, s.Value), s.MaxValue > 0 ? s.MaxValue : 100, (s.Label ?? string.Empty).Trim(),
                    s.Visible, resource, s.SubValue, -1, Pan11GaugeSource.VisualSnapshot);
            }
        }

        var eventsHidden = new List<Pan11SchoolGaugeEntry>();
        if (replaceAll)
        {
            foreach (var (k, e) in _gauges)
            {
                // Only entries whose key is missing from this snapshot are reported as hidden.
                // Entries that were replaced are not listed.
                if (!newValues.ContainsKey(k)) eventsHidden.Add(e);
            }
            // Clearing the tick record along with the gauges means ops arriving after a full
            // snapshot are never treated as same-tick duplicates.
            _gauges.Clear();
            _lastGaugeSessionTick.Clear();
        }
        // Without replaceAll this only adds or overwrites keys that are present. Gauges not in the
        // snapshot stay as they were and nothing is reported hidden.
        foreach (var (k, e) in newValues) _gauges[k] = e;

        // The hide flags are computed after the merge, so each is true when no visible Jiu-Li
        // gauge of that kind with a positive value is left for any unit.
        return new Pan11SchoolGaugeSnapshotResult(
            eventsHidden.ToArray(),
            newValues.Values.ToArray(),
            !HasActiveJiuLiCombo,
            !HasActiveJiuLiActionCount);
    }

    /// <summary>取任一可见九黎连击条（不区分单位，用于兼容"战役中只有一个九黎成员" 的常见场景）。</summary>
    public Pan11SchoolGaugeEntry? GetPrimaryJiuLiCombo() =>
        _gauges.Values.FirstOrDefault(g => g.Mode == Pan11SchoolGaugeMode.JiuLiCombo && g.Visible && g.Value > 0);

    /// <summary>取任一可见九黎出手计数条。</summary>
    public Pan11SchoolGaugeEntry? GetPrimaryJiuLiActionCount() =>
        _gauges.Values.FirstOrDefault(g => g.Mode == Pan11SchoolGaugeMode.JiuLiActionCount && g.Visible && g.Value > 0);

    /// <summary>枚举所有可见的 generic 流派条。</summary>
    public IReadOnlyList<Pan11SchoolGaugeEntry> GetGenericGauges() =>
        _gauges.Values.Where(g => g.Mode == Pan11SchoolGaugeMode.Generic && g.Visible).ToArray();

    /// <summary>
    /// 应用 QTE 提示包。每次新提示 generation 自增并替换当前提示；
    /// 取消包在 promptId 为空或匹配时清除当前提示。
    /// </summary>
    public Pan11QteUpdateResult ApplyQtePromptOp(QtePromptOpPayload? payload)
    {
        // A null payload returns the default result and leaves the current prompt untouched.
        if (payload is null) return default;
        var promptId = (payload.PromptId ?? string.Empty).Trim();

        if (payload.Cancel)
        {
            // Cancelling with nothing active changes nothing and sets only the third flag.
            if (_activeQte is null) return new Pan11QteUpdateResult(false, false, true, false, null, null);
            // A cancel with an empty id dismisses whatever prompt is active. A cancel with a
            // different id leaves the prompt in place and echoes it back as the current one.
            if (!string.IsNullOrEmpty(promptId)
                && !string.Equals(_activeQte.PromptId, promptId, StringComparison.Ordinal))
            {
                return new Pan11QteUpdateResult(false, false, true, false, null, _activeQte);
            }
            var dismissed = _activeQte;
            _activeQte = null;
            return new Pan11QteUpdateResult(true, true, false, false, dismissed, null);
        }

        var prompt = (payload.PromptText ?? string.Empty).Trim();
        var keyHint = (payload.KeyHint ?? string.Empty).Trim();
        // Without an id, a prompt that has neither text nor key hint is ignored. Otherwise the id
        // is derived from the unit, so unit 7 gets "qte_unit_7".
        if (string.IsNullOrEmpty(promptId))
        {
            // 没有 promptId 也允许兼容：用 unitNumber 拼一个伪 id
            if (string.IsNullOrEmpty(prompt) && string.IsNullOrEmpty(keyHint)) return default;
            promptId = $"qte_unit_{payload.Unit}";
        }

        // The window is converted from ticks to seconds. For example, 90 ticks is 1.5 s, and a
        // missing window uses 60 ticks, which is 1.0 s.
        var windowTicks = payload.WindowTicks > 0 ? payload.WindowTicks : DefaultQteWindowTicks;
        var durationSeconds = windowTicks / TicksPerSecond;
        var style = string.IsNullOrWhiteSpace(payload.Style) ? "default" : payload.Style.Trim();

        var prev = _activeQte;
        // The replaced flag only reports that the previous prompt had the same id. A prompt with a
        // different id is swapped in just the same, and the old one is returned as the previous
        // prompt.
        var replaced = prev != null && string.Equals(prev.PromptId, promptId, StringComparison.Ordinal);
        var generation = ++_qteGeneration;
        // Remaining and total seconds both start at the full window. Advance later lowers only the
        // remaining time.
        var added = new Pan11QtePromptEntry(
            generation, promptId, payload.Unit, prompt, keyHint, style,
            durationSeconds, durationSeconds);
        _activeQte = added;
        return new Pan11QteUpdateResult(true, false, false, replaced, prev, added);
    }


    /// <summary>
    /// 应用加速 / 减速包。
    /// 同一 unit 重复下发会覆盖旧值（不累乘）；倍率为 1 或带 Clear 时移除该 unit 的加速。
    /// </summary>
    public Pan11SpeedupUpdateResult ApplyWarAnimSpeedupOp(WarAnimSpeedupOpPayload? payload)
    {
        if (payload is null || payload.Unit == 0) return default;
        // The rate is sanitized before the clear test. NaN, infinity or a rate of 0 or below
        // becomes 1.0, so such an op removes the unit's speedup. A rate of 8 is clamped to 4, and
        // 0.1 is raised to 0.25.
        var rate = SanitizeSpeedupRate(payload.Rate);
        // Rates within 0.001 of 1.0 count as "no speedup". For example, 1.0005 clears the entry
        // instead of storing it.
        var cleared = payload.Clear || Math.Abs(rate - DefaultSpeedupRate) < 0.001f;
        if (cleared)
        {
            var hadEntry = _speedups.Remove(payload.Unit);
            // The second flag is true if an entry was actually removed or the op asked for a clear
            // explicitly. Both reported multipliers are 1.0.
            return new Pan11SpeedupUpdateResult(
                true, hadEntry || payload.Clear, payload.Unit,
                DefaultSpeedupRate, DefaultSpeedupRate, null);
        }
        var scope = ParseSpeedupScope(payload.Scope);
        // Ticks become seconds, so 120 ticks is 2.0 s. A zero or negative tick count stores a
        // duration of 0.
        var duration = payload.DurationTicks > 0 ? payload.DurationTicks / TicksPerSecond : 0;
        var entry = new Pan11UnitSpeedupEntry(
            payload.Unit, rate, scope, (payload.SourceId ?? string.Empty).Trim(), duration, duration);
        _speedups[payload.Unit] = entry;
        // The multipliers are read back from the stored entry, so a Unit-scoped entry reports its
        // rate for the model and 1.0 for effects.
        return new Pan11SpeedupUpdateResult(
            true, false, payload.Unit,
            GetUnitModelSpeedMultiplier(payload.Unit),
            GetUnitFxSpeedMultiplier(payload.Unit),
            entry);
    }

    /// <summary>按 unit 取「模型速度」倍率（Unit / Both）；未挂接返回 1.0。</summary>
    public float GetUnitModelSpeedMultiplier(int unit)
    {
        // Unit 0, a unit with no entry, or an Fx-only entry all give 1.0.
        if (unit == 0 || !_speedups.TryGetValue(unit, out var entry)) return DefaultSpeedupRate;
        return entry.Scope is Pan11SpeedupScope.Unit or Pan11SpeedupScope.Both ? entry.Rate : DefaultSpeedupRate;
    }

    /// <summary>按 unit 取「特效速度」倍率（Fx / Both）；未挂接返回 1.0。</summary>
    public float GetUnitFxSpeedMultiplier(int unit)
    {
        // Mirrors the model lookup. Fx and Both return the stored rate, while a Unit-only entry
        // leaves effects at 1.0.
        if (unit == 0 || !_speedups.TryGetValue(unit, out var entry)) return DefaultSpeedupRate;
        return entry.Scope is Pan11SpeedupScope.Both or Pan11SpeedupScope.Fx ? entry.Rate : DefaultSpeedupRate;
    }

    /// <summary>按 unit 取加速条目。</summary>
    public bool TryGetUnitSpeedup(int unit, out Pan11UnitSpeedupEntry? entry) => _speedups.TryGetValue(unit, out entry);

    /// <summary>
    /// 应用幻魔 / 变身状态包。
    /// <paramref name="payload"/> Action 为空时按 Clear 取 clear / morph。
    /// clear / restore 会把对应 unit 的状态移除。
    /// </summary>
    public Pan11HuanMoUpdateResult ApplyHuanMoOp(HuanMoOpPayload? payload)
    {
        // Unit 0 and null payloads are ignored with the default result.
        if (payload is null || payload.Unit == 0) return default;
        // An empty action takes its meaning from the Clear flag. An explicit action is lowercased,
        // so "Restore" counts as a clear.
        var action = string.IsNullOrWhiteSpace(payload.Action)
            ? (payload.Clear ? "clear" : "morph")
            : payload.Action.Trim().ToLowerInvariant();
        // The Clear flag wins even when the action says otherwise. For example, action "morph"
        // with Clear true removes the state.
        var cleared = payload.Clear || action is "clear" or "restore";
        // The previous entry is captured before any change, so both branches can report it. It is
        // null when the unit had no form.
        _huanMoStates.TryGetValue(payload.Unit, out var previous);
        if (cleared)
        {
            _huanMoStates.Remove(payload.Unit);
            return new Pan11HuanMoUpdateResult(true, true, previous, null);
        }
        // Same tick-to-second conversion as speedups: 60 ticks gives 1.0 s, and a missing duration
        // stores 0.
        var duration = payload.DurationTicks > 0 ? payload.DurationTicks / TicksPerSecond : 0;
        // Every new form gets the next sequence number, even if it repeats the unit's current
        // form. Stage is clamped to 0 or above.
        var entry = new Pan11HuanMoEntry(
            ++_huanMoSequence,
            payload.Unit, action, (payload.FormKey ?? string.Empty).Trim(),
            payload.SourceUnit, (payload.AssetId ?? string.Empty).Trim(),
            Math.Max(0, payload.Stage),
            duration, duration);
        _huanMoStates[payload.Unit] = entry;
        return new Pan11HuanMoUpdateResult(true, false, previous, entry);
    }

    /// <summary>
    /// Returns false and a null entry when the unit has no HuanMo state.
    /// </summary>
    public bool TryGetHuanMoState(int unit, out Pan11HuanMoEntry? entry) => _huanMoStates.TryGetValue(unit, out entry);

    /// <summary>
    /// 把单位姿态快照中的幻魔形态与局部速度倍率同步进状态集合。
    /// replaceAll 时先清空幻魔、加速与 QTE。
    /// </summary>
    public void ApplyUnitStanceSnapshots(IEnumerable<BattleUnitStanceSnapshotDto>? stances, bool replaceAll)
    {
        // A full stance snapshot clears the HuanMo states, speedups and the QTE prompt, but not
        // the school gauges, which have their own snapshot method.
        if (replaceAll)
        {
            _huanMoStates.Clear();
            _speedups.Clear();
            _activeQte = null;
        }
        // A null list after replaceAll still leaves everything cleared.
        if (stances == null) return;
        foreach (var s in stances)
        {
            if (s == null || s.UnitNumber == 0) continue;
            // Synced forms use action "sync", no source unit or asset, stage 1 and zero durations.
            // A stance with no form leaves any existing entry for that unit as it is.
            if (!string.IsNullOrWhiteSpace(s.HuanMoForm))
            {
                _huanMoStates[s.UnitNumber] = new Pan11HuanMoEntry(
                    ++_huanMoSequence, s.UnitNumber, "sync", s.HuanMoForm.Trim(), 0, string.Empty, 1, 0d, 0d);
            }
            // Multipliers that sanitize to within 0.001 of 1.0 are skipped, and skipping does not
            // remove an existing speedup for the unit. Invalid values such as NaN sanitize to 1.0
            // and are skipped too.
            if (s.LocalSpeedMultiplier is { } m && MathF.Abs(SanitizeSpeedupRate(m) - DefaultSpeedupRate) >= 0.001f)
            {
                var scope = ParseSpeedupScope(s.LocalSpeedScope);
                // The remaining time arrives in milliseconds, so 2500 ms gives 2.5 s. A missing or
                // non-positive value stores 0.
                var duration = s.LocalSpeedRemainingMs is { } ms && ms > 0 ? ms / 1000d : 0d;
                _speedups[s.UnitNumber] = new Pan11UnitSpeedupEntry(
                    s.UnitNumber, SanitizeSpeedupRate(m), scope, "snapshot", duration, duration);
            }
        }
    }

    /// <summary>
    /// 按真实时间推进所有倒计时。
    /// 返回 changed=true 表示有倒计时被推进（含过期）。
    /// </summary>
    public Pan11AdvanceResult Advance(double realDeltaSeconds)
        => Advance(realDeltaSeconds, realDeltaSeconds);

    /// <summary>
    /// QTE 与其他倒计时（加速 / 幻魔）分别按各自的时间增量推进。
    /// </summary>
    public Pan11AdvanceResult Advance(double qteDeltaSeconds, double otherDeltaSeconds)
    {
        // Negative, NaN or infinite deltas count as no elapsed time for that group, so a bad frame
        // delta never moves a timer backward.
        var qteDt = double.IsFinite(qteDeltaSeconds) && qteDeltaSeconds > 0 ? qteDeltaSeconds : 0;
        var otherDt = double.IsFinite(otherDeltaSeconds) && otherDeltaSeconds > 0 ? otherDeltaSeconds : 0;
        // Returns early with empty arrays when neither group has time to advance.
        if (qteDt <= 0 && otherDt <= 0) return new Pan11AdvanceResult(false, null, Array.Empty<int>(), Array.Empty<Pan11HuanMoEntry>());

        var changed = false;
        Pan11QtePromptEntry? expiredQte = null;

        if (_activeQte != null && qteDt > 0)
        {
            // The remaining time never drops below 0. For example, 1.5 s minus 0.5 s leaves 1.0 s,
            // and minus 2.0 s leaves 0.
            var nextRemaining = Math.Max(0, _activeQte.RemainingSeconds - qteDt);
            var advanced = _activeQte with { RemainingSeconds = nextRemaining };
            // The changed flag is set for any advance of the prompt, even one that does not expire
            // it.
            changed = true;
            if (advanced.IsExpired)
            {
                expiredQte = advanced;
                _activeQte = null;
            }
            else
            {
                _activeQte = advanced;
            }
        }

        List<int>? expiredUnits = null;
        if (_speedups.Count > 0 && otherDt > 0)
        {
            // The keys are copied first so that entries can be replaced or removed inside the
            // loop.
            foreach (var unit in _speedups.Keys.ToArray())
            {
                var entry = _speedups[unit];
                // Entries with no countdown are skipped and do not set the changed flag.
                if (entry.IsIndefinite) continue;
                var nextRemaining = Math.Max(0, entry.RemainingSeconds - otherDt);
                var advanced = entry with { RemainingSeconds = nextRemaining };
                changed = true;
                if (advanced.IsExpired)
                {
                    // For speedups only the unit number is reported. The caller then falls back to
                    // the default 1.0 multipliers for that unit.
                    _speedups.Remove(unit);
                    (expiredUnits ??= new List<int>()).Add(unit);
                }
                else
                {
                    _speedups[unit] = advanced;
                }
            }
        }

        List<Pan11HuanMoEntry>? expiredHuanMo = null;
        if (_huanMoStates.Count > 0 && otherDt > 0)
        {
            foreach (var unit in _huanMoStates.Keys.ToArray())
            {
                var entry = _huanMoStates[unit];
                if (entry.IsIndefinite) continue;
                var nextRemaining = Math.Max(0, entry.RemainingSeconds - otherDt);
                var advanced = entry with { RemainingSeconds = nextRemaining };
                changed = true;
                if (advanced.IsExpired)
                {
                    // For HuanMo the whole advanced entry is reported, so the caller still knows
                    // which form ended.
                    _huanMoStates.Remove(unit);
                    (expiredHuanMo ??= new List<Pan11HuanMoEntry>()).Add(advanced);
                }
                else
                {
                    _huanMoStates[unit] = advanced;
                }
            }
        }

        // Empty arrays are returned instead of null when nothing expired.
        return new Pan11AdvanceResult(changed, expiredQte, expiredUnits?.ToArray() ?? Array.Empty<int>(), expiredHuanMo?.ToArray() ?? Array.Empty<Pan11HuanMoEntry>());
    }

    /// <summary>清除与某个 unit 相关的所有可视内容（战斗单位离场 / 战斗结束）。</summary>
    public Pan11UnitClearResult ClearUnit(int unit)
    {
        // Unit 0 returns an empty result with both hide flags false, and nothing is removed.
        if (unit == 0)
            return new Pan11UnitClearResult(0, Array.Empty<Pan11SchoolGaugeEntry>(), false, false, null, false, null);

        var cleared = new List<Pan11SchoolGaugeEntry>();
        // The matching keys are copied before removal, which takes out every gauge of the unit
        // regardless of mode or school, along with their tick records.
        foreach (var key in _gauges.Keys.Where(k => k.Unit == unit).ToArray())
        {
            cleared.Add(_gauges[key]);
            _gauges.Remove(key);
            _lastGaugeSessionTick.Remove(key);
        }

        Pan11QtePromptEntry? qte = null;
        // The prompt is dismissed only if it belongs to this unit. A prompt for another unit
        // stays.
        if (_activeQte != null && _activeQte.Unit == unit)
        {
            qte = _activeQte;
            _activeQte = null;
        }

        var hadSpeedup = _speedups.Remove(unit);
        // This overload yields null when the unit had no HuanMo state.
        _huanMoStates.Remove(unit, out var huanMo);

        // The hide flags are computed after removal, so each is true only when no other unit still
        // shows that kind of Jiu-Li gauge.
        var hideJiuLiCombo = !HasActiveJiuLiCombo;
        var hideJiuLiActionCount = !HasActiveJiuLiActionCount;
        return new Pan11UnitClearResult(
            unit, cleared.ToArray(), hideJiuLiCombo, hideJiuLiActionCount, qte, hadSpeedup, huanMo);
    }

    /// <summary>整场战斗结束时清空全部状态。</summary>
    public void ClearAll()
    {
        // Clears all the state collections and the prompt. The QTE generation, HuanMo sequence and
        // session counters keep counting.
        _gauges.Clear();
        _lastGaugeSessionTick.Clear();
        _speedups.Clear();
        _huanMoStates.Clear();
        _activeQte = null;
    }

    /// <summary>
    /// Builds the normalized key shared by every gauge path. Jiu-Li modes drop the resource id, and
    /// other modes keep it lowercased, so "Foo " and "foo" hit the same gauge.
    /// </summary>
    public static Pan11SchoolGaugeKey BuildGaugeKey(int unit, Pan11SchoolGaugeMode mode, string schoolKey, string? resourceId = null)
    {
        // Normalizing again here is harmless because the function gives the same result when run
        // twice, which lets outside callers pass raw school keys.
        var normalized = NormalizeSchoolKey(schoolKey, mode);
        var rid = mode is Pan11SchoolGaugeMode.JiuLiCombo or Pan11SchoolGaugeMode.JiuLiActionCount
            ? string.Empty
            : (resourceId ?? string.Empty).Trim().ToLowerInvariant();
        return new Pan11SchoolGaugeKey(unit, mode, normalized, rid);
    }

    private static string NormalizeSchoolKey(string? schoolKey, Pan11SchoolGaugeMode mode)
    {
        // Keys are lowercased first, so mixed-case aliases match the alias list below.
        var trimmed = (schoolKey ?? string.Empty).Trim().ToLowerInvariant();
        if (mode is Pan11SchoolGaugeMode.JiuLiCombo or Pan11SchoolGaugeMode.JiuLiActionCount)
        {
            // For Jiu-Li modes, an empty key or any listed alias maps to the canonical school key.
            // Other modes keep the lowercased key as given.
            if (string.IsNullOrEmpty(trimmed) || trimmed is "jiuli" or JiuLiSchoolKey or "九黎" or "九黎城")
                return JiuLiSchoolKey;
        }
        return trimmed;
    }

    public static string ResolveSchoolKeyForResource(string sect, string resourceName)
    {
        // A non-blank sect is returned trimmed and wins over the resource name.
        if (!string.IsNullOrWhiteSpace(sect)) return sect.Trim();
        // Without a sect, a fixed table maps known resource names to school names. An unknown name
        // is returned unchanged, so callers always get a non-null key when given one.
        return resourceName switch
        {
            "战意" or "超级战意" => "凌波城",
            "风灵" or "灵药" or "木精" => "神木林",
            "乐韵" or "漫天层数" => "女儿村",
            "剑意" => "大唐官府",
            "五行珠" or "骤雨" => "五庄观",
            "人参娃娃" => "普陀山",
            "雷法" or "咒符" => "方寸山",
            "攻之械" or "守之械" => "天机城",
            "因果" => "弥勒山",
            "梦魇" => "东海渊",
            _ => resourceName,
        };
    }
}
