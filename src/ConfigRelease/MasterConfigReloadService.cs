/*
 * Keeps a registry of versioned config domains and routes preview, hot reload, rollback, history
 * listing and health checks to the right one. Before any draft reaches a domain, knobs marked
 * IronLawLocked are checked against the draft JSON, and a draft that moves a locked knob off its
 * default is rejected. After a successful apply, the draft is written as a snapshot through
 * DataPathResolver, so a later rollback can replay it from disk if the domain no longer holds that
 * version in memory. ContentFlowsConfigDomain takes its own path: it accepts a preferred version,
 * gets its previous baseline backed up, is never rolled back from disk, and has its in-memory
 * history merged into listings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.ConfigRelease;

/// <summary>
/// 全局配置热调度中枢。绑定总监系统自检领域、汇总统计各业务系统旋钮、执行热更预览/应用/回滚生命周期及健康巡检。
/// </summary>
public sealed class MasterConfigReloadService
{
    /// <summary>
    /// Keys are compared ignoring case, so a domain registered as "Economy" replaces one registered
    /// earlier as "economy". Lookups trim their input before searching.
    /// </summary>
    private readonly ConcurrentDictionary<string, IVersionedConfigDomain> _domains = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Passed unchanged as the custom root to every DataPathResolver call and to the built-in self
    /// domain.
    /// </summary>
    private readonly string? _customSnapshotRoot;

    public MasterConfigReloadService(
        IEnumerable<IVersionedConfigDomain>? domains = null,
        string? customSnapshotRoot = null,
        bool registerBuiltInSelfDomain = true)
    {
        _customSnapshotRoot = customSnapshotRoot;

        // 总监系统自检领域常驻绑定注册
        if (registerBuiltInSelfDomain)
        {
            // The self domain is registered before the supplied ones, so a supplied domain with
            // the same key replaces it.
            RegisterDomain(new DirectorSystemSelfDomain(customSnapshotRoot));
        }

        if (domains is not null)
        {
            foreach (var d in domains)
            {
                // Null entries are skipped quietly here, whereas RegisterDomain itself throws on
                // null.
                if (d is not null)
                {
                    RegisterDomain(d);
                }
            }
        }
    }

    /// <summary>
    /// 注册一个受控配置领域。
    /// </summary>
    public void RegisterDomain(IVersionedConfigDomain domain)
    {
        ArgumentNullException.ThrowIfNull(domain);
        if (string.IsNullOrWhiteSpace(domain.DomainKey))
        {
            throw new ArgumentException("配置领域 DomainKey 不能为空。", nameof(domain));
        }

        // The map key is trimmed, but the domain's own DomainKey is not changed. Registering a
        // second domain with the same key replaces the first.
        _domains[domain.DomainKey.Trim()] = domain;
    }

    /// <summary>
    /// 批量注册多个配置领域。
    /// </summary>
    public void RegisterDomains(IEnumerable<IVersionedConfigDomain> domains)
    {
        ArgumentNullException.ThrowIfNull(domains);
        foreach (var d in domains)
        {
            if (d is not null)
            {
                RegisterDomain(d);
            }
        }
    }

    /// <summary>
    /// 获取所有已注册的配置领域列表（按 DomainKey 字母序排序输出）。
    /// </summary>
    public IReadOnlyList<IVersionedConfigDomain> GetDomains()
    {
        // Returns a sorted copy, so callers can enumerate it freely, and aggregated knobs and the
        // global version string come out in a stable order.
        return _domains.Values.OrderBy(d => d.DomainKey, StringComparer.OrdinalIgnoreCase).ToArray();
    }

    /// <summary>
    /// 按 DomainKey 查找指定领域。
    /// </summary>
    public bool TryGetDomain(string? domainKey, out IVersionedConfigDomain domain)
    {
        // The out value has to be assigned on every path, so a false return leaves it null despite
        // the non-nullable type.
        domain = null!;
        if (string.IsNullOrWhiteSpace(domainKey))
        {
            return false;
        }

        return _domains.TryGetValue(domainKey.Trim(), out domain!);
    }

    /// <summary>
    /// 获取跨所有域（或指定域）的旋钮镜像描述列表。
    /// </summary>
    /// <param name="domainKey">为空则一次性聚合收集全部领域的旋钮。</param>
    public IReadOnlyList<KnobDescriptor> GetAllKnobs(string? domainKey = null)
    {
        // When a key is given, an unknown key throws instead of returning an empty list. With no
        // key, knobs from all domains are gathered in key order.
        if (!string.IsNullOrWhiteSpace(domainKey))
        {
            if (!_domains.TryGetValue(domainKey.Trim(), out var domain))
            {
                throw new KeyNotFoundException($"未找到配置领域：{domainKey}");
            }

            return domain.GetKnobs();
        }

        var aggregated = new List<KnobDescriptor>();
        foreach (var domain in GetDomains())
        {
            var knobs = domain.GetKnobs();
            // A domain that returns null or an empty list contributes nothing and does not break
            // the aggregation.
            if (knobs is not null && knobs.Count > 0)
            {
                aggregated.AddRange(knobs);
            }
        }

        return aggregated;
    }

    /// <summary>
    /// 获取草稿配置变更预览，严格落实经济/安全铁律锁保护（铁律锁死旋钮拒绝任何覆盖）。
    /// </summary>
    public ConfigDiffPreview PreviewDiff(string domainKey, string? draftJson)
    {
        var domain = RequireDomain(domainKey);
        // An empty draft gives an invalid preview instead of an exception, and the domain's own
        // preview is never called.
        if (string.IsNullOrWhiteSpace(draftJson))
        {
            return new ConfigDiffPreview(
                domain.DomainKey,
                domain.CurrentVersion,
                IsDraftValid: false,
                HumanSummaryZh: "草稿 JSON 不能为空。",
                ChangedKnobKeys: Array.Empty<string>(),
                ValidationErrors: new[] { "草稿 JSON 不能为空。" });
        }

        // 1. 执行铁律锁前置校验
        var ironLawErrors = ValidateIronLawLocks(domain, draftJson);

        // 2. 获取领域级别的 JSON Diff
        var rawPreview = domain.PreviewDiff(draftJson);

        // 3. 附加铁律锁拦截指令
        if (ironLawErrors.Count > 0)
        {
            // Lock errors come first, followed by domain errors not already present under exact
            // ordinal match. For example, lock errors ["A"] and domain errors ["A","B"] give
            // ["A","B"]. The summary becomes the joined list, but ChangedKnobKeys still comes from
            // the domain.
            var combinedErrors = new List<string>(ironLawErrors);
            if (rawPreview.ValidationErrors is { Count: > 0 })
            {
                foreach (var err in rawPreview.ValidationErrors)
                {
                    if (!combinedErrors.Contains(err, StringComparer.Ordinal))
                    {
                        combinedErrors.Add(err);
                    }
                }
            }

            return new ConfigDiffPreview(
                domain.DomainKey,
                domain.CurrentVersion,
                IsDraftValid: false,
                HumanSummaryZh: string.Join("；", combinedErrors),
                ChangedKnobKeys: rawPreview.ChangedKnobKeys,
                ValidationErrors: combinedErrors);
        }

        // With no lock violations, the domain's preview is returned as is, even if the domain
        // itself marked it invalid.
        return rawPreview;
    }

    /// <summary>
    /// 热更应用（沿用已注册领域编排 ID，不自动改号）。
    /// </summary>
    public ValueTask<ConfigHotReloadResult> ApplyHotReloadAsync(
        string domainKey,
        string? draftJson,
        string? operatorName,
        CancellationToken ct = default)
    {
        // Passes a null preferredVersion. Only the content-flows branch uses that value.
        return ApplyHotReloadAsync(domainKey, draftJson, operatorName, preferredVersion: null, ct: ct);
    }

    /// <summary>
    /// 热更应用（可指定优先版本 ID；不传则不改号）。
    /// </summary>
    public async ValueTask<ConfigHotReloadResult> ApplyHotReloadAsync(
        string domainKey,
        string? draftJson,
        string? operatorName,
        string? preferredVersion,
        CancellationToken ct = default)
    {
        var domain = RequireDomain(domainKey);
        // A blank operator name falls back to "director_pm". That name is recorded in the result
        // and in the saved snapshot.
        var op = string.IsNullOrWhiteSpace(operatorName) ? "director_pm" : operatorName.Trim();
        var prevVer = domain.CurrentVersion;

        // 铁律校验
        var ironLawErrors = ValidateIronLawLocks(domain, draftJson ?? string.Empty);
        if (ironLawErrors.Count > 0)
        {
            return new ConfigHotReloadResult(
                Success: false,
                DomainKey: domain.DomainKey,
                PreviousVersion: prevVer,
                ActiveVersion: prevVer,
                OperatorName: op,
                AppliedAtUtc: DateTimeOffset.UtcNow,
                ErrorMessage: string.Join("；", ironLawErrors));
        }

        // The domain's own validation runs only after the lock check passes. Either failure
        // returns early with ActiveVersion equal to PreviousVersion, and nothing is applied or
        // saved.
        var diff = domain.PreviewDiff(draftJson!);
        if (!diff.IsDraftValid)
        {
            // Prefers the domain's error list, then its summary, then a fixed message when both
            // are blank.
            var msg = diff.ValidationErrors is { Count: > 0 }
                ? string.Join("；", diff.ValidationErrors)
                : diff.HumanSummaryZh;

            return new ConfigHotReloadResult(
                Success: false,
                DomainKey: domain.DomainKey,
                PreviousVersion: prevVer,
                ActiveVersion: prevVer,
                OperatorName: op,
                AppliedAtUtc: DateTimeOffset.UtcNow,
                ErrorMessage: string.IsNullOrWhiteSpace(msg) ? "草稿配置校验未通过。" : msg);
        }

        // 内容流水线领域：支持优先版本号，并在热更前自动备份旧基线
        if (domain is global::Lordemex.SharedLogic.ContentProcess.ContentFlowsConfigDomain flowsDomain)
        {
            // The previous version and its in-memory snapshot are captured before applying,
            // because CurrentVersion moves to the new version once the apply succeeds.
            var flowPrevVer = flowsDomain.CurrentVersion;

            global::Lordemex.SharedLogic.ContentProcess.FlowCatalogSnapshot? prevSnap = null;
            var hasPrevSnap = flowsDomain.TryGetHistorySnapshot(flowPrevVer, out prevSnap);

            var flowResult = await flowsDomain.ApplyHotReloadAsync(draftJson!, op, preferredVersion, ct);
            if (flowResult.Success)
            {
                // 自动写入快照，旧版本尚未落盘时先备份
                if (hasPrevSnap && prevSnap is not null)
                {
                    var snapDir = DataPathResolver.GetSnapshotDirectory(domain.DomainKey, _customSnapshotRoot);
                    var prevFilePath = Path.Combine(snapDir, $"{flowPrevVer}.json");
                    // The baseline backup is written only if no file exists yet for the previous
                    // version, so an existing snapshot is not overwritten. The backup is
                    // attributed to "system".
                    if (!File.Exists(prevFilePath))
                    {
                        DataPathResolver.SaveSnapshot(
                            domain.DomainKey,
                            flowPrevVer,
                            flowsDomain.ExportSnapshotDraftJson(prevSnap, null),
                            operatorName: "system",
                            summaryZh: "热更前自动基线备份",
                            customRoot: _customSnapshotRoot);
                    }
                }

                // Stores the raw draft under the version the domain reports as active, which may
                // be the preferred version.
                DataPathResolver.SaveSnapshot(
                    domain.DomainKey,
                    flowResult.ActiveVersion,
                    draftJson!,
                    operatorName: op,
                    summaryZh: diff.HumanSummaryZh,
                    customRoot: _customSnapshotRoot);
            }

            // A failed flow apply returns without writing any snapshot.
            return flowResult;
        }

        // 非流水线域：由领域自身应用热更
        var result = await domain.ApplyHotReloadAsync(draftJson!, op, ct);

        // The domain may already have saved its full state under the new version; that snapshot
        // stands, and the raw draft is written only when the version has none.
        if (result.Success && !DataPathResolver.TryLoadSnapshot(domain.DomainKey, result.ActiveVersion, out _, _customSnapshotRoot))
        {
            // 自动写入快照
            DataPathResolver.SaveSnapshot(
                domain.DomainKey,
                result.ActiveVersion,
                draftJson!,
                operatorName: op,
                summaryZh: diff.HumanSummaryZh,
                customRoot: _customSnapshotRoot);
        }

        return result;
    }

    /// <summary>
    /// 按版本快照回退；若领域内存无该版本则从持久化快照加载并重新下发。
    /// </summary>
    public async ValueTask<ConfigHotReloadResult> RollbackAsync(
        string domainKey,
        string targetVersion,
        CancellationToken ct = default)
    {
        var domain = RequireDomain(domainKey);
        // A blank target fails immediately without calling the domain, and the version stays the
        // same in the result.
        if (string.IsNullOrWhiteSpace(targetVersion))
        {
            return new ConfigHotReloadResult(
                Success: false,
                DomainKey: domain.DomainKey,
                PreviousVersion: domain.CurrentVersion,
                ActiveVersion: domain.CurrentVersion,
                OperatorName: "rollback",
                AppliedAtUtc: DateTimeOffset.UtcNow,
                ErrorMessage: "目标回滚版本号(targetVersion)不能为空。");
        }

        // The domain's own rollback is tried first. The disk fallback below runs only when this
        // fails.
        var result = await domain.RollbackAsync(targetVersion.Trim(), ct);
        if (result.Success)
        {
            return result;
        }

        // 内容流水线领域不从落盘快照回退
        if (domain is global::Lordemex.SharedLogic.ContentProcess.ContentFlowsConfigDomain)
        {
            return result;
        }

        // 内存中已丢失该历史版本时，从持久化快照重载
        var trimmedTarget = targetVersion.Trim();
        // An ArgumentException from loading or replaying is swallowed so that the original
        // rollback failure is returned. Other exceptions still propagate.
        try
        {
            // The stored JSON is replayed as an ordinary hot reload, skipping both the lock check
            // and the domain preview. The result reports the trimmed target as active, whatever
            // version the domain assigned, and no new snapshot is saved.
            if (DataPathResolver.TryLoadSnapshot(domain.DomainKey, trimmedTarget, out var snapshotJson, _customSnapshotRoot))
            {
                var prev = domain.CurrentVersion;
                var replay = await domain.ApplyHotReloadAsync(snapshotJson, "rollback", ct);
                if (replay.Success)
                {
                    return new ConfigHotReloadResult(
                        Success: true,
                        DomainKey: domain.DomainKey,
                        PreviousVersion: prev,
                        ActiveVersion: trimmedTarget,
                        OperatorName: "rollback",
                        AppliedAtUtc: DateTimeOffset.UtcNow,
                        ErrorMessage: null);
                }
            }
        }
        catch (ArgumentException)
        {
            // 继续返回原始回退失败结果
        }

        return result;
    }

    /// <summary>
    /// 汇总指定域下的历史快照列表（物理磁盘落盘 + 内存活跃历史合并去重）。
    /// </summary>
    public IReadOnlyList<ConfigVersionSnapshotInfo> ListHistoryVersions(string domainKey)
    {
        var domain = RequireDomain(domainKey);
        var physical = DataPathResolver.ListSnapshots(domain.DomainKey, _customSnapshotRoot);

        // Other domains return the disk listing unchanged.
        if (domain is not global::Lordemex.SharedLogic.ContentProcess.ContentFlowsConfigDomain flowsDomain)
        {
            return physical;
        }

        // 内容流水线领域：内存中的历史版本需与物理持久化合并去重
        var merged = new Dictionary<string, ConfigVersionSnapshotInfo>(StringComparer.OrdinalIgnoreCase);
        foreach (var s in physical)
        {
            // Disk entries go in first, so TryAdd keeps the disk entry when a version exists both
            // on disk and in memory. Versions are matched ignoring case.
            merged[s.Version] = s;
        }

        var memory = flowsDomain.GetInMemorySnapshotInfos();
        foreach (var s in memory)
        {
            merged.TryAdd(s.Version, s);
        }

        // Newest first. Entries with the same timestamp are ordered by version, descending.
        return merged.Values
            .OrderByDescending(x => x.CreatedAtUtc)
            .ThenByDescending(x => x.Version, StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    /// <summary>
    /// 单域配置健康巡检。
    /// </summary>
    public HealthCheckReport CheckDomainHealth(string domainKey)
    {
        var domain = RequireDomain(domainKey);
        return domain.CheckHealth();
    }

    /// <summary>
    /// 跨域全局自检聚合（CheckHealth 全局重载）。
    /// </summary>
    public HealthCheckReport CheckGlobalHealth()
    {
        var domains = GetDomains();
        var children = new List<HealthCheckReport>(domains.Count);
        foreach (var d in domains)
        {
            children.Add(d.CheckHealth());
        }

        // For example, domains "alpha" at version "2" and "beta" at version "5" give
        // "alpha:2+beta:5". "1.0.0" is used when no domain is registered.
        var globalVersion = domains.Count == 0
            ? "1.0.0"
            : string.Join("+", domains.Select(d => $"{d.DomainKey}:{d.CurrentVersion}"));

        return HealthCheckReport.Aggregate("global", globalVersion, children);
    }

    // ---- 内部组件：查找领域 & 铁律校验 ----

    private IVersionedConfigDomain RequireDomain(string? domainKey)
    {
        // A blank key throws ArgumentException and an unknown key throws KeyNotFoundException.
        // Every public method that calls this surfaces those as exceptions, not as failure
        // results.
        if (string.IsNullOrWhiteSpace(domainKey))
        {
            throw new ArgumentException("配置领域标识(domainKey)不能为空。", nameof(domainKey));
        }

        if (!_domains.TryGetValue(domainKey.Trim(), out var domain))
        {
            throw new KeyNotFoundException($"未找到已注册的配置领域：{domainKey}");
        }

        return domain;
    }

    /// <summary>
    /// 铁律锁前置校验逻辑：遍历草稿 JSON，检查其中对 IronLawLocked 旋钮的修改行为。
    /// </summary>
    private static List<string> ValidateIronLawLocks(IVersionedConfigDomain domain, string draftJson)
    {
        var errors = new List<string>();
        // When the domain has no locked knobs the draft is never parsed, so malformed JSON passes
        // here and is left to the domain.
        var lockedKnobs = domain.GetKnobs().Where(k => k.IronLawLocked).ToArray();

        if (lockedKnobs.Length == 0)
        {
            return errors;
        }

        System.Text.Json.JsonDocument doc;
        try
        {
            doc = System.Text.Json.JsonDocument.Parse(draftJson);
        }
        catch (System.Text.Json.JsonException ex)
        {
            errors.Add($"草稿 JSON 语法错误：{ex.Message}");
            return errors;
        }

        using (doc)
        {
            // A root that is not an object, such as an array, produces no lock errors.
            if (doc.RootElement.ValueKind != System.Text.Json.JsonValueKind.Object)
            {
                return errors;
            }

            var rootOrKnobs = doc.RootElement;
            // If the draft has a "knobs" object, locked keys are looked up only inside it;
            // otherwise they are looked up at the root. For example, with {"knobs":{"tax":5}},
            // "tax" is checked inside "knobs". Property lookup is case-sensitive.
            if (doc.RootElement.TryGetProperty("knobs", out var knobsBag) &&
                knobsBag.ValueKind == System.Text.Json.JsonValueKind.Object)
            {
                rootOrKnobs = knobsBag;
            }

            foreach (var knob in lockedKnobs)
            {
                // A locked knob that is left out of the draft is not a violation.
                if (!rootOrKnobs.TryGetProperty(knob.Key, out var draftElem))
                {
                    continue;
                }

                // 判定数值偏离默认值
                if (!JsonElementEqualsDefault(draftElem, knob.DefaultValue))
                {
                    // Falls back to a generic reason when the knob has no locked reason text.
                    var reason = string.IsNullOrWhiteSpace(knob.LockedReasonZh) ? "经济/安全铁律锁死项不可修改" : knob.LockedReasonZh;
                    errors.Add($"违反铁律锁：旋钮【{knob.LabelZh}({knob.Key})】禁止修改（{reason}）");
                }
            }
        }

        return errors;
    }

    private static bool JsonElementEqualsDefault(System.Text.Json.JsonElement element, object defaultValue)
    {
        // A bool default matches only a JSON true or false. The string "true" or the number 1
        // counts as a change.
        if (defaultValue is bool boolDef)
        {
            return (element.ValueKind == System.Text.Json.JsonValueKind.True ||
                    element.ValueKind == System.Text.Json.JsonValueKind.False) &&
                    element.GetBoolean() == boolDef;
        }

        // Numeric defaults are compared as doubles within 1e-6. With a default of 10, a draft of
        // 10.0000005 matches but 10.001 does not. A non-number JSON value never matches.
        if (defaultValue is int || defaultValue is long || defaultValue is float || defaultValue is double || defaultValue is decimal)
        {
            if (element.ValueKind == System.Text.Json.JsonValueKind.Number && element.TryGetDouble(out var draftNum))
            {
                var defNum = Convert.ToDouble(defaultValue);
                return Math.Abs(draftNum - defNum) < 0.000001;
            }
            return false;
        }

        // 字符串与其他类型
        var defStr = Convert.ToString(defaultValue) ?? string.Empty;
        var draftStr = element.ValueKind == System.Text.Json.JsonValueKind.String
            ? (element.GetString() ?? string.Empty)
            : element.GetRawText();

        return string.Equals(draftStr, defStr, StringComparison.Ordinal);
    }
}
