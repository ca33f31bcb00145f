/*
 * Manages the director's own configuration domain: a fixed list of knob descriptors, the live knob
 * values, and a version-to-JSON snapshot history mirrored to disk through DataPathResolver. The
 * constructor saves a baseline snapshot built from the descriptors' defaults. PreviewDiff parses a
 * draft and checks each built-in knob against the live values, rejecting edits to iron-law-locked
 * knobs and numbers outside their bounds. ApplyHotReloadAsync runs that preview, merges the draft
 * into the live map, picks the next unused version number and saves the snapshot. RollbackAsync
 * restores a stored version, and every method that reads or replaces shared state does so under
 * one lock.
 */
using Lordemex.SharedLogic.Interoperability;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Lordemex.SharedLogic.ConfigRelease;

/// <summary>
/// 拾梦西游导演系统自身中台配置域（director_self）。
/// <para>
/// 本域以中文标签与说明暴露内置旋钮，预览草稿差异时生成人话摘要，
/// 并对数值旋钮做上下限校验。
/// </para>
/// <para>
/// 热载校验严守铁律锁：双倍时间禁乘功德与高难掉落、高难与团本禁扫荡两项旋钮禁止修改；
/// 每次热载生成新版本快照并落盘，可按版本号回滚。
/// </para>
/// </summary>
public sealed class DirectorSystemSelfDomain : IVersionedConfigDomain
{
    /// <summary>
    /// Returned as DomainKey and also passed as the domain name for every snapshot save and load.
    /// </summary>
    public const string Key = "director_self";

    /// <summary>
    /// Every read and write of the live map, current version, snapshot map and version counter
    /// happens under this lock.
    /// </summary>
    private readonly object _gate = new();
    /// <summary>
    /// Passed unchanged to every DataPathResolver call, so a null root is resolved there.
    /// </summary>
    private readonly string? _customSnapshotRoot;

    // 内置旋钮集合（含铁律锁定旋钮）
    private static readonly IReadOnlyList<KnobDescriptor> BuiltInKnobs = new[]
    {
        new KnobDescriptor(
            "ghost_king_prob", "鬼王触发概率",
            "每环抓鬼刷出鬼王（加开16格高级转盘）的概率，上调将提升高星书铁与五宝日产出。",
            KnobValueType.Percent, DefaultValue: 0.1667, Min: 0.0, Max: 1.0, IronLawLocked: false,
            GroupTitleZh: "核心刷怪与分支", UnitZh: "%"),
        new KnobDescriptor(
            "daily_full_reward_cap", "每日抓鬼全额收益只数",
            "单日全额银两与物品掉落只数上限，超出后进入半衰期以保护全服日印钞池。",
            KnobValueType.Int, DefaultValue: 30, Min: 10, Max: 200, IronLawLocked: false,
            GroupTitleZh: "防刷衰减与水闸", UnitZh: "只"),
        new KnobDescriptor(
            "monster_stat_scale", "全局测试怪物攻防微调倍率",
            "对试点玩法主副怪气血与物法伤害做整体缩放。",
            KnobValueType.Float, DefaultValue: 1.0, Min: 0.5, Max: 2.0, IronLawLocked: false,
            GroupTitleZh: "核心刷怪与分支", UnitZh: "倍"),
        new KnobDescriptor(
            "protected_child_prob", "远古封妖被胁迫幼童出现率",
            "战斗中刷出中立受保护幼童的概率，留活口通关可获额外功德嘉奖。",
            KnobValueType.Percent, DefaultValue: 0.05, Min: 0.0, Max: 0.5, IronLawLocked: false,
            GroupTitleZh: "核心刷怪与分支", UnitZh: "%"),
        new KnobDescriptor(
            "double_point_merit_isolation", "双倍经验点禁乘功德与高难掉落",
            "强制隔离双倍点数与功德门票、第2池终局稀有掉落，防止通货膨胀。",
            KnobValueType.Boolean, DefaultValue: true, IronLawLocked: true,
            GroupTitleZh: "经济安全铁律", LockedReasonZh: "经济铁律：双倍时间仅加成经验，绝不翻倍功德门票与高难稀有掉落"),
        new KnobDescriptor(
            "raid_forbid_sweep", "高难挑战与团本严禁扫荡",
            "天罡、地煞、归墟、生死劫等高难玩法强制禁止替补一键扫荡。",
            KnobValueType.Boolean, DefaultValue: true, IronLawLocked: true,
            GroupTitleZh: "经济安全铁律", LockedReasonZh: "安全铁律：高难与团本严禁扫荡，保卫手操挑战含金量"),
        new KnobDescriptor(
            "default_welcome_notice", "测试服导演欢迎公告",
            "总导演工作台顶部与测试服连接横幅文案。",
            KnobValueType.String, DefaultValue: "欢迎来到拾梦西游总导演工作台", IronLawLocked: false,
            GroupTitleZh: "控制台展示"),
        new KnobDescriptor(
            "wheel16_jackpot_weights", "满环16格转盘权重分布",
            "配置满10环大转盘各档奖励权重占比。",
            KnobValueType.WeightTable, DefaultValue: "{\"五宝礼匣\":5,\"三级宝石\":25,\"储备银箱\":70}", IronLawLocked: false,
            GroupTitleZh: "发奖与转盘"),
        new KnobDescriptor(
            "pilot_encounter_ref", "默认预览敌群引用",
            "右侧战斗强度预览默认加载的敌群 ID。",
            KnobValueType.EncounterRef, DefaultValue: "enc.zhuagui.ghost_king", IronLawLocked: false,
            GroupTitleZh: "关联引用"),
        new KnobDescriptor(
            "pilot_reward_ref", "默认预览奖励表引用",
            "右侧百次开奖抽样默认加载的奖励表 ID。",
            KnobValueType.RewardTableRef, DefaultValue: "rew.zhuagui.ring10", IronLawLocked: false,
            GroupTitleZh: "关联引用")
    };

    // 当前线上快照映射（含铁律旋钮的出厂基线）
    private Dictionary<string, object?> _activeValues;

    // 历史快照映射：版本号 -> 快照 JSON
    private readonly Dictionary<string, string> _versionSnapshots = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Version strings have the form "v1.0.{_versionCounter - 1}", so the baseline "v1.0.0" pairs
    /// with a counter of 1 and the first hot reload proposes "v1.0.1".
    /// </summary>
    private string _currentVersion = "v1.0.0";
    private int _versionCounter = 1;

    /// <summary>
    /// Builds the default map, serializes it and registers it as "v1.0.0" both in memory and on
    /// disk, so rollback can reach the baseline from the start.
    /// </summary>
    public DirectorSystemSelfDomain(string? customSnapshotRoot = null)
    {
        _customSnapshotRoot = customSnapshotRoot;
        _activeValues = BuildDefaultMap();
        var initialJson = SerializeValues(_activeValues);
        _versionSnapshots[_currentVersion] = initialJson;
        DataPathResolver.SaveSnapshot(Key, _currentVersion, initialJson, "system_init", "出厂基线版本 v1.0.0", customSnapshotRoot);
    }

    public string DomainKey => Key;

    public string CurrentVersion
    {
        get { lock (_gate) { return _currentVersion; } }
    }

    public IReadOnlyList<KnobDescriptor> GetKnobs() => BuiltInKnobs;

    /// <summary>
    /// Hands out a case-insensitive copy, so callers cannot change the live map from outside the
    /// lock.
    /// </summary>
    public IReadOnlyDictionary<string, object?> GetCurrentKnobValues()
    {
        lock (_gate) { return new Dictionary<string, object?>(_activeValues, StringComparer.OrdinalIgnoreCase); }
    }

    /// <summary>
    /// The report is always built with an empty issue list.
    /// </summary>
    public HealthCheckReport CheckHealth()
    {
        lock (_gate)
        {
            return new HealthCheckReport(Key, _currentVersion, Array.Empty<HealthCheckIssue>());
        }
    }

    /// <summary>
    /// Only keys of built-in knobs are compared, so unknown draft keys pass preview silently.
    /// Locked knobs fail only when their value actually changes. For example, sending
    /// raid_forbid_sweep as true is accepted.
    /// </summary>
    public ConfigDiffPreview PreviewDiff(string draftJson)
    {
        lock (_gate)
        {
            if (!TryParseDraft(draftJson, out var draftValues, out var parseErrors))
            {
                return new ConfigDiffPreview(
                    Key,
                    _currentVersion,
                    false,
                    string.Join("；", parseErrors),
                    Array.Empty<string>(),
                    parseErrors);
            }

            // Errors are collected across all knobs instead of stopping at the first one, so one
            // preview reports every problem.
            var touchedKeys = new List<string>();
            var humanDiffs = new List<string>();
            var validationErrors = new List<string>();

            foreach (var knob in BuiltInKnobs)
            {
                // The parsed draft stores known knobs under the descriptor's own key, so draft
                // keys in any letter case match here.
                if (!draftValues.TryGetValue(knob.Key, out var newVal)) continue;
                _activeValues.TryGetValue(knob.Key, out var oldVal);

                if (!ValuesEqual(oldVal, newVal))
                {
                    // The lock check comes before the range check, so a locked knob gets the
                    // iron-law message rather than a range message.
                    if (knob.IronLawLocked)
                    {
                        validationErrors.Add($"违反铁律锁：旋钮【{knob.LabelZh}({knob.Key})】禁止修改（{knob.LockedReasonZh}）");
                        continue;
                    }

                    if (!ValidateRange(knob, newVal, out var rangeError))
                    {
                        validationErrors.Add(rangeError!);
                        continue;
                    }

                    touchedKeys.Add(knob.Key);
                    humanDiffs.Add($"【{knob.LabelZh}】由 {FormatValue(knob, oldVal)} 调整为 {FormatValue(knob, newVal)}");
                }
            }

            if (validationErrors.Count > 0)
            {
                // touchedKeys is returned even on failure and holds only the knobs whose changes
                // passed both checks.
                return new ConfigDiffPreview(
                    Key,
                    _currentVersion,
                    false,
                    string.Join("；", validationErrors),
                    touchedKeys,
                    validationErrors);
            }

            // For example, one change to daily_full_reward_cap from 30 to 50 gives "共修改 1
            // 项旋钮：【每日抓鬼全额收益只数】由 30只 调整为 50只".
            var summary = humanDiffs.Count == 0
                ? "草稿与当前生效配置一致（无旋钮变动）。"
                : $"共修改 {humanDiffs.Count} 项旋钮：{string.Join("；", humanDiffs)}";

            return new ConfigDiffPreview(Key, _currentVersion, true, summary, touchedKeys, null);
        }
    }

    public ValueTask<ConfigHotReloadResult> ApplyHotReloadAsync(string draftJson, string operatorName, CancellationToken ct = default)
    {
        // The preview takes and releases the lock on its own, and the merge below locks again.
        var preview = PreviewDiff(draftJson);
        if (!preview.IsDraftValid)
        {
            // Uses the collected validation errors when there are any, and otherwise the summary,
            // which holds the parse errors.
            var reason = preview.ValidationErrors?.Count > 0
                ? string.Join("；", preview.ValidationErrors)
                : preview.HumanSummaryZh;
            return ValueTask.FromResult(new ConfigHotReloadResult(false, Key, CurrentVersion, CurrentVersion, operatorName, DateTimeOffset.UtcNow, reason));
        }

        lock (_gate)
        {
            // The result is discarded because the same string just parsed in the preview.
            TryParseDraft(draftJson, out var draftValues, out _);

            var mergedValues = new Dictionary<string, object?>(_activeValues, StringComparer.OrdinalIgnoreCase);
            // Every draft entry is copied, including keys that match no descriptor, so such keys
            // are carried into the new snapshot.
            foreach (var kv in draftValues) mergedValues[kv.Key] = kv.Value;

            var oldVersion = _currentVersion;
            // Example: with the counter at 1 it becomes 2 and proposes "v1.0.1". If that version
            // is already cached or on disk, the counter goes to 3 and "v1.0.2" is tried.
            _versionCounter++;
            // Numbers already held in memory or saved on disk by an earlier run are skipped.
            while (_versionSnapshots.ContainsKey($"v1.0.{_versionCounter - 1}") ||
                   DataPathResolver.TryLoadSnapshot(Key, $"v1.0.{_versionCounter - 1}", out _, _customSnapshotRoot))
            {
                _versionCounter++;
            }
            var newVersion = $"v1.0.{_versionCounter - 1}";
            var newJson = SerializeValues(mergedValues);

            // The in-memory state switches before the disk save, so the new version is live even
            // while its snapshot is being written.
            _activeValues = mergedValues;
            _currentVersion = newVersion;
            _versionSnapshots[newVersion] = newJson;
            DataPathResolver.SaveSnapshot(Key, newVersion, newJson, operatorName, preview.HumanSummaryZh, _customSnapshotRoot);

            return ValueTask.FromResult(new ConfigHotReloadResult(true, Key, oldVersion, newVersion, operatorName, DateTimeOffset.UtcNow));
        }
    }

    /// <summary>
    /// Looks in the in-memory cache first and falls back to disk, so versions saved by earlier runs
    /// can still be restored.
    /// </summary>
    public ValueTask<ConfigHotReloadResult> RollbackAsync(string targetVersion, CancellationToken ct = default)
    {
        lock (_gate)
        {
            var oldVersion = _currentVersion;
            if (!_versionSnapshots.TryGetValue(targetVersion, out var snapshotJson) &&
                !DataPathResolver.TryLoadSnapshot(Key, targetVersion, out snapshotJson, _customSnapshotRoot))
            {
                return ValueTask.FromResult(new ConfigHotReloadResult(false, Key, oldVersion, oldVersion, "rollback", DateTimeOffset.UtcNow, $"历史快照版本不存在：{targetVersion}"));
            }

            // Snapshots are flat key/value objects, which the draft parser accepts without a
            // "knobs" wrapper.
            if (!TryParseDraft(snapshotJson!, out var restoredValues, out var parseErrors))
            {
                return ValueTask.FromResult(new ConfigHotReloadResult(false, Key, oldVersion, oldVersion, "rollback", DateTimeOffset.UtcNow, string.Join("；", parseErrors)));
            }

            // The restored values are laid over factory defaults rather than the current values,
            // so knobs missing from an older snapshot fall back to defaults.
            var restoredMap = BuildDefaultMap();
            foreach (var kv in restoredValues) restoredMap[kv.Key] = kv.Value;

            _activeValues = restoredMap;
            _currentVersion = targetVersion;
            // Caches a snapshot loaded from disk, so later rollbacks and version-number probing
            // find it in memory.
            _versionSnapshots[targetVersion] = snapshotJson!;

            // No new snapshot is written, and the version counter is left as it is.
            return ValueTask.FromResult(new ConfigHotReloadResult(true, Key, oldVersion, targetVersion, "rollback", DateTimeOffset.UtcNow));
        }
    }

    private static Dictionary<string, object?> BuildDefaultMap()
    {
        var map = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        foreach (var knob in BuiltInKnobs) map[knob.Key] = knob.DefaultValue;
        return map;
    }

    private static string SerializeValues(IReadOnlyDictionary<string, object?> values) => JsonSerializer.Serialize(values, new JsonSerializerOptions
    {
        WriteIndented = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    });

    /// <summary>
    /// Accepts either a flat object of knob values or an object whose "knobs" property holds them.
    /// Empty or whitespace input and non-object roots are rejected. Any exception from parsing or
    /// from type conversion is caught and turned into an error message.
    /// </summary>
    private static bool TryParseDraft(string draftJson, out Dictionary<string, object?> values, out List<string> errors)
    {
        values = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        errors = new List<string>();

        if (string.IsNullOrWhiteSpace(draftJson))
        {
            errors.Add("草稿 JSON 不能为空。");
            return false;
        }

        try
        {
            using var doc = JsonDocument.Parse(draftJson);
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                errors.Add("草稿根节点必须为 JSON 对象。");
                return false;
            }

            var knobsObj = doc.RootElement;
            // If "knobs" exists but is not an object, the root itself is used, and "knobs" then
            // becomes an ordinary unknown key.
            if (knobsObj.TryGetProperty("knobs", out var knobsEl) && knobsEl.ValueKind == JsonValueKind.Object)
            {
                knobsObj = knobsEl;
            }

            var descriptorMap = BuiltInKnobs.ToDictionary(k => k.Key, StringComparer.OrdinalIgnoreCase);

            foreach (var prop in knobsObj.EnumerateObject())
            {
                if (!descriptorMap.TryGetValue(prop.Name, out var knob))
                {
                    // Unknown keys keep their original spelling, while known keys are rewritten to
                    // the descriptor's key.
                    values[prop.Name] = ExtractPrimitive(prop.Value);
                }
                else
                {
                    values[knob.Key] = ExtractTyped(prop.Value, knob.ValueType);
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            errors.Add($"解析草稿 JSON 失败：{ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Int takes a JSON integer that fits as-is, and otherwise rounds a double, so 30.6 becomes 31.
    /// A string for an Int knob makes GetDouble throw, which TryParseDraft catches. Float and
    /// Percent also accept numeric strings, and JSON null becomes 0. Boolean is true only for JSON
    /// true or a string that parses to true. Every other type keeps strings as text and stores
    /// non-strings as their raw JSON.
    /// </summary>
    private static object? ExtractTyped(JsonElement el, KnobValueType type) => type switch
    {
        KnobValueType.Int => el.ValueKind == JsonValueKind.Number && el.TryGetInt32(out var i) ? i : (int)Math.Round(el.GetDouble()),
        KnobValueType.Float or KnobValueType.Percent => el.ValueKind == JsonValueKind.Number ? el.GetDouble() : double.Parse(el.GetString() ?? "0"),
        KnobValueType.Boolean => el.ValueKind == JsonValueKind.True || (el.ValueKind == JsonValueKind.String && bool.TryParse(el.GetString(), out var b2) && b2),
        _ => el.ValueKind == JsonValueKind.String ? el.GetString() ?? string.Empty : el.GetRawText()
    };

    /// <summary>
    /// Whole numbers that fit become long and other numbers become double.
    /// </summary>
    private static object? ExtractPrimitive(JsonElement el) => el.ValueKind switch
    {
        JsonValueKind.True => true,
        JsonValueKind.False => false,
        JsonValueKind.Number => el.TryGetInt64(out var l) ? l : el.GetDouble(),
        JsonValueKind.String => el.GetString(),
        _ => el.GetRawText()
    };

    /// <summary>
    /// Null values and non-numeric knob types always pass. The bounds allow 1e-9 of slack, so a
    /// float rounding error just past a bound is still accepted.
    /// </summary>
    private static bool ValidateRange(KnobDescriptor knob, object? val, out string? error)
    {
        error = null;
        if (val == null) return true;

        if (knob.ValueType is KnobValueType.Int or KnobValueType.Float or KnobValueType.Percent)
        {
            var num = Convert.ToDouble(val);
            if (knob.Min.HasValue && num < knob.Min.Value - 1e-9)
            {
                error = $"旋钮【{knob.LabelZh}({knob.Key})】的值 {num} 小于允许下限 {knob.Min.Value}";
                return false;
            }
            if (knob.Max.HasValue && num > knob.Max.Value + 1e-9)
            {
                error = $"旋钮【{knob.LabelZh}({knob.Key})】的值 {num} 大于允许上限 {knob.Max.Value}";
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Boxed values never compare equal by reference, so numbers fall through to the numeric check.
    /// There int 30 and long 30 match, as do values within 1e-6 of each other.
    /// </summary>
    private static bool ValuesEqual(object? a, object? b)
    {
        if (a == b) return true;
        if (a == null || b == null) return false;

        if ((a is int or long or float or double or decimal) && (b is int or long or float or double or decimal))
        {
            return Math.Abs(Convert.ToDouble(a) - Convert.ToDouble(b)) < 1e-6;
        }
        // Everything else is compared as ordinal text. A weight table sent as a JSON object is
        // stored as its raw text, so reformatting it alone counts as a change.
        return string.Equals(Convert.ToString(a), Convert.ToString(b), StringComparison.Ordinal);
    }

    /// <summary>
    /// A numeric Percent is scaled to at most two decimals, so 0.1667 prints as "16.67%". Other
    /// values get the knob's unit appended, which adds nothing when the unit is null.
    /// </summary>
    private static string FormatValue(KnobDescriptor knob, object? val)
    {
        if (val == null) return "空";
        if (knob.ValueType == KnobValueType.Percent && (val is int or long or float or double or decimal))
        {
            return $"{Convert.ToDouble(val) * 100:0.##}%";
        }
        return $"{val}{knob.UnitZh}";
    }
}
