/*
 * Defines six health-check dimensions, the issue record and a report that works out a green or red
 * light for each dimension when it is built. A dimension is red when at least one blocking issue
 * names it, and IsAllGreen is true only when every dimension is green. Aggregate merges the issues
 * of several reports into a new report, whose constructor works out the status again.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 体检维度.
/// </summary>
public enum HealthDimension
{
    EntryReachable,
    EncounterSkillsValid,
    ItemFieldsComplete,
    PoolBindingCompliant,
    LockoutConfigured,
    LedgerConnected,
}

/// <summary>单条体检问题记录.</summary>
public sealed record HealthCheckIssue(
    HealthDimension Dimension,
    string Code,
    string MessageZh,
    string? TargetId = null,
    bool IsBlocking = true);

/// <summary>体检报告 (按领域键注册成块).</summary>
public sealed record HealthCheckReport
{
    /// <summary>
    /// Each enum member is listed here. A member missing from this array gets no status entry, so
    /// IsDimensionGreen returns false for it.
    /// </summary>
    private static readonly HealthDimension[] AllDimensions =
    {
        HealthDimension.EntryReachable,
        HealthDimension.EncounterSkillsValid,
        HealthDimension.ItemFieldsComplete,
        HealthDimension.PoolBindingCompliant,
        HealthDimension.LockoutConfigured,
        HealthDimension.LedgerConnected,
    };

    public HealthCheckReport(
        string DomainKey,
        string Version,
        IReadOnlyList<HealthCheckIssue>? Issues = null,
        DateTimeOffset? CheckedAtUtc = null)
    {
        // Aggregate goes through this constructor, so a blank aggregate key also throws here.
        if (string.IsNullOrWhiteSpace(DomainKey))
        {
            throw new ArgumentException("体检领域标识(DomainKey)不能为空。", nameof(DomainKey));
        }

        this.DomainKey = DomainKey;
        this.Version = string.IsNullOrWhiteSpace(Version) ? "0.0.0" : Version;
        this.Issues = Issues ?? Array.Empty<HealthCheckIssue>();
        this.CheckedAtUtc = CheckedAtUtc ?? DateTimeOffset.UtcNow;

        // For example, a non-blocking ItemFieldsComplete issue plus a blocking LedgerConnected
        // issue leave ItemFieldsComplete green, make LedgerConnected red and IsAllGreen false. An
        // empty issue list makes all six green.
        var status = new Dictionary<HealthDimension, bool>(AllDimensions.Length);
        var isAllGreen = true;
        foreach (var dimension in AllDimensions)
        {
            var isGreen = true;
            // The scan stops at the first blocking issue for this dimension, because one is enough
            // to turn it red.
            for (var i = 0; i < this.Issues.Count; i++)
            {
                var issue = this.Issues[i];
                if (issue.Dimension == dimension && issue.IsBlocking)
                {
                    isGreen = false;
                    break;
                }
            }

            status[dimension] = isGreen;
            if (!isGreen)
            {
                isAllGreen = false;
            }
        }

        DimensionGreenStatus = status;
        IsAllGreen = isAllGreen;
    }

    /// <summary>领域标识，去重键.</summary>
    public string DomainKey { get; init; }

    /// <summary>体检器版本，为空时取 "0.0.0".</summary>
    public string Version { get; init; }

    /// <summary>问题列表，只读.</summary>
    public IReadOnlyList<HealthCheckIssue> Issues { get; init; }

    /// <summary>各维度的【绿灯/红灯】.</summary>
    public IReadOnlyDictionary<HealthDimension, bool> DimensionGreenStatus { get; init; }

    /// <summary>当且仅当所有维度全绿时为真.</summary>
    public bool IsAllGreen { get; init; }

    /// <summary>报告生成时间.</summary>
    public DateTimeOffset CheckedAtUtc { get; init; }

    /// <summary>查询单个维度的体检状态.</summary>
    public bool IsDimensionGreen(HealthDimension dimension)
    {
        // A dimension without an entry counts as red.
        return DimensionGreenStatus.TryGetValue(dimension, out var green) && green;
    }

    /// <summary>把多份【分域体检报告】汇总成一份总条目.</summary>
    public static HealthCheckReport Aggregate(
        string aggregateDomainKey,
        string aggregateVersion,
        IEnumerable<HealthCheckReport> reports)
    {
        // A null sequence throws, while null reports inside it are skipped.
        ArgumentNullException.ThrowIfNull(reports);

        var issues = new List<HealthCheckIssue>();
        foreach (var report in reports)
        {
            var reportIssues = report?.Issues;
            // Issues are appended in report order with no removal of duplicates.
            if (reportIssues is { Count: > 0 })
            {
                issues.AddRange(report!.Issues);
            }
        }

        // The merged report gets a new time stamp from UtcNow, and the source reports' times are
        // dropped.
        return new HealthCheckReport(aggregateDomainKey, aggregateVersion, issues);
    }
}
