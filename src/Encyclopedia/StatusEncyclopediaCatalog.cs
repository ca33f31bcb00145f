/*
 * Parses the "statuses" array of a JSON document into status-effect entries and keeps them as a
 * process-wide catalog for lookup by id and for filtering by development state and keyword. Init
 * builds a fresh list and id dictionary outside the lock, then swaps both static fields in
 * together under Gate. All, Get and Filter read those fields under the same lock, and Filter hands
 * each per-entry test to Matches. Until Init runs, the catalog is empty.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Lordemex.SharedLogic.Encyclopedia;

/// <summary>
/// 状态效果百科条目。
/// 开发态势：已开发/未开发/待更新/不开发。
/// </summary>
public sealed class StatusEncyclopediaEntry
{
    /// <summary>
    /// Init drops any element whose id or name is blank, so every loaded entry has both.
    /// </summary>
    public string Id { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;

    /// <summary>官服 skills.json 的 id（如 0x06c=108，官服标准化身份）。0 = 无法映射。</summary>
    public int OfficialPid { get; init; }

    /// <summary>存档/旧工程 id（如 603=存档「无名」占位）。0 = 无。</summary>
    public int ProjectStatusId { get; init; }

    /// <summary>后端分类：buff/seal/debuff/control/debug/placeholder/unknown。</summary>
    public string Category { get; init; } = string.Empty;

    /// <summary>展示分组（官服「类型」字段：增益状态/封印异常/…/无名）。</summary>
    public string Group { get; init; } = string.Empty;

    /// <summary>已开发 / 未开发 / 待更新 / 不开发。</summary>
    public string DevelopmentStatus { get; init; } = "未开发";

    /// <summary>可否驱散。</summary>
    public bool Dispellable { get; init; }

    /// <summary>用于展示的描述文本（优先官服）。</summary>
    public string Desc { get; init; } = string.Empty;

    /// <summary>本条目选用的描述来源（官服/画迹2/独孤狼）。</summary>
    public string DescSource { get; init; } = string.Empty;

    /// <summary>动画来源。</summary>
    public string VisualSource { get; init; } = "无";

    /// <summary>
    /// 数据来源来源集合 e.g. ["官服"]、["官服","画迹2显示"]、["独孤狼"]。
    /// 官服是真源；画迹2/独孤狼是参照图鉴直配。
    /// </summary>
    public string[] Sources { get; init; } = System.Array.Empty<string>();

    /// <summary>有无动画（布尔）。</summary>
    public bool HasAnimation { get; init; }

    /// <summary>关联玩家技能 ID。0=无绑定。</summary>
    public int LinkedSkillId { get; init; }

    /// <summary>官服原始状态标签 e.g. 战斗特殊属性 / 异常状态（如 "战斗特殊属性"）。</summary>
    public string RawStateLabel { get; init; } = string.Empty;

    /// <summary>独孤狼参照 ID（短数字如 485/486）。</summary>
    public string DugulangRef { get; init; } = string.Empty;

    /// <summary>画迹2参照 ID（三位数如 419/629）。</summary>
    public string Huaji2Ref { get; init; } = string.Empty;

    /// <summary>来源别名集合（如「画迹2显示」「独孤狼显示」）；官服条目为空。</summary>
    public string[] Aliases { get; init; } = System.Array.Empty<string>();

    /// <summary>R4 批次标签（如「R4-3A」「R4-未手配」）。</summary>
    public string R4Batch { get; init; } = string.Empty;
}

/// <summary>
/// 状态效果百科目录。从 status.encyclopedia.json 加载。
/// </summary>
public static class StatusEncyclopediaCatalog
{
    /// <summary>
    /// Lock object that guards the swap and the reads of _entries and _byId as a pair.
    /// </summary>
    private static readonly object Gate = new();
    /// <summary>
    /// Entries in the JSON array's order; when ids repeat, every copy stays in this list.
    /// </summary>
    private static List<StatusEncyclopediaEntry> _entries = new();
    /// <summary>
    /// Keys compare ordinally, so lookup by id is case-sensitive.
    /// </summary>
    private static Dictionary<string, StatusEncyclopediaEntry> _byId = new(StringComparer.Ordinal);

    /// <summary>开发态势筛选标签。</summary>
    public static readonly string[] DevelopmentStates = new[] { "全部", "已开发", "未开发", "待更新", "不开发" };

    /// <summary>分组显示顺序（按官服「类型」，含无名兜底）。</summary>
    public static readonly string[] GroupOrder = new[]
    {
        "增益状态", "封印异常", "普通异常", "特殊状态", "项目独有",
        "独孤狼未直配", "画迹2未直配", "官服无名占位"
    };

    /// <summary>
    /// Replaces the whole catalog with entries parsed from the given JSON. Null, empty or
    /// whitespace input leaves the catalog empty rather than keeping the old data. JSON comments
    /// are skipped. Malformed JSON makes JsonDocument.Parse throw before the swap, so the previous
    /// catalog stays in place.
    /// </summary>
    public static void Init(string statusEncyclopediaJson)
    {
        var list = new List<StatusEncyclopediaEntry>();
        var byId = new Dictionary<string, StatusEncyclopediaEntry>(StringComparer.Ordinal);

        if (!string.IsNullOrWhiteSpace(statusEncyclopediaJson))
        {
            using var doc = JsonDocument.Parse(statusEncyclopediaJson, new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip
            });
            // A missing "statuses" key, or a value that is not an array, yields an empty catalog.
            if (doc.RootElement.TryGetProperty("statuses", out var arr) && arr.ValueKind == JsonValueKind.Array)
            {
                foreach (var el in arr.EnumerateArray())
                {
                    // Elements that are not objects are skipped without error.
                    if (el.ValueKind != JsonValueKind.Object) continue;
                    var id = Str(el, "id");
                    var name = Str(el, "name");
                    if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(name)) continue;

                    // A missing or non-array "sources" gives an empty array; blank and null items
                    // are dropped.
                    var sourcesList = new List<string>();
                    if (el.TryGetProperty("sources", out var srcArr) && srcArr.ValueKind == JsonValueKind.Array)
                        foreach (var s in srcArr.EnumerateArray()) { var sv = s.GetString(); if (!string.IsNullOrWhiteSpace(sv)) sourcesList.Add(sv!); }

                    var aliasesList = new List<string>();
                    if (el.TryGetProperty("aliases", out var aliasArr) && aliasArr.ValueKind == JsonValueKind.Array)
                        foreach (var a in aliasArr.EnumerateArray()) { var av = a.GetString(); if (!string.IsNullOrWhiteSpace(av)) aliasesList.Add(av!); }

                    // Missing or wrongly typed fields fall back to an empty string or 0 through
                    // Str and Int. dispellable and has_animation are true only for a literal JSON
                    // true, an empty visual_source becomes "无", and an unknown development_status
                    // becomes "未开发".
                    var row = new StatusEncyclopediaEntry
                    {
                        Id = id,
                        Name = name,
                        OfficialPid = Int(el, "official_pid"),
                        ProjectStatusId = Int(el, "project_status_id"),
                        Category = Str(el, "category"),
                        Group = Str(el, "group"),
                        DevelopmentStatus = NormalizeDevStatus(Str(el, "development_status")),
                        Dispellable = el.TryGetProperty("dispellable", out var d) && d.ValueKind == JsonValueKind.True,
                        Desc = Str(el, "desc"),
                        DescSource = Str(el, "desc_source"),
                        VisualSource = Str(el, "visual_source") is { Length: > 0 } visual ? visual : "无",
                        HasAnimation = el.TryGetProperty("has_animation", out var ha) && ha.ValueKind == JsonValueKind.True,
                        Sources = sourcesList.ToArray(),
                        Aliases = aliasesList.ToArray(),
                        R4Batch = Str(el, "r4_batch"),
                        LinkedSkillId = Int(el, "linked_skill_id"),
                        RawStateLabel = Str(el, "raw_state_label"),
                        DugulangRef = Str(el, "dugulang_ref"),
                        Huaji2Ref = Str(el, "huaji2_ref"),
                    };
                    list.Add(row);
                    // On a duplicate id the later element wins in the dictionary, while both stay
                    // in the list.
                    byId[id] = row;
                }
            }
        }

        // Both fields are replaced inside one lock, so a reader holding the lock sees a list and
        // dictionary from the same Init.
        lock (Gate)
        {
            _entries = list;
            _byId = byId;
        }
    }

    /// <summary>
    /// Returns the current list itself, not a copy; a later Init swaps in a new list rather than
    /// changing this one.
    /// </summary>
    public static IReadOnlyList<StatusEncyclopediaEntry> All()
    {
        lock (Gate) { return _entries; }
    }

    /// <summary>
    /// Looks up the trimmed id with ordinal comparison; blank input or an unknown id returns null.
    /// </summary>
    public static StatusEncyclopediaEntry? Get(string id)
    {
        if (string.IsNullOrWhiteSpace(id)) return null;
        lock (Gate)
        {
            return _byId.TryGetValue(id.Trim(), out var e) ? e : null;
        }
    }

    /// <summary>
    /// Returns the unfiltered list when the state filter is blank or "全部" and the keyword is blank.
    /// Otherwise it builds a new list, in catalog order, of the entries that pass Matches. Example:
    /// filter "已开发" with keyword "108" keeps developed entries that have 108 in a text field or
    /// alias, or in the digits of OfficialPid or ProjectStatusId.
    /// </summary>
    public static IReadOnlyList<StatusEncyclopediaEntry> Filter(string? developmentStatusFilter, string? searchKeyword)
    {
        IReadOnlyList<StatusEncyclopediaEntry> all = All();
        var dev = string.IsNullOrWhiteSpace(developmentStatusFilter) ? "全部" : developmentStatusFilter.Trim();
        var kw = (searchKeyword ?? string.Empty).Trim();
        if (dev == "全部" && kw.Length == 0) return all;

        var list = new List<StatusEncyclopediaEntry>();
        foreach (var e in all)
        {
            if (Matches(e, dev, kw)) list.Add(e);
        }
        return list;
    }

    /// <summary>
    /// An entry passes when the state filter is blank, is "全部", or equals its DevelopmentStatus,
    /// and the trimmed keyword is empty or found in one of its searched fields.
    /// </summary>
    public static bool Matches(StatusEncyclopediaEntry entry, string? developmentStatusFilter, string? searchKeyword)
    {
        if (entry == null) return false;
        var dev = string.IsNullOrWhiteSpace(developmentStatusFilter) ? "全部" : developmentStatusFilter.Trim();
        // The state comparison is ordinal and exact, so the filter must match one of the
        // normalized values to select anything.
        if (dev != "全部" && !string.Equals(entry.DevelopmentStatus, dev, StringComparison.Ordinal)) return false;

        var kw = (searchKeyword ?? string.Empty).Trim();
        if (kw.Length == 0) return true;

        // Text fields are tested for the keyword as a case-insensitive ordinal substring, and the
        // first hit returns true.
        if (entry.Name.Contains(kw, StringComparison.OrdinalIgnoreCase)) return true;
        if (entry.Category.Contains(kw, StringComparison.OrdinalIgnoreCase)) return true;
        if (entry.Group.Contains(kw, StringComparison.OrdinalIgnoreCase)) return true;
        if (entry.Desc.Contains(kw, StringComparison.OrdinalIgnoreCase)) return true;
        if (entry.RawStateLabel.Contains(kw, StringComparison.OrdinalIgnoreCase)) return true;
        // pid 匹配（官服 pid 或存档 pid）
        if (entry.OfficialPid > 0 && entry.OfficialPid.ToString(System.Globalization.CultureInfo.InvariantCulture).Contains(kw, StringComparison.Ordinal)) return true;
        // Ids are compared as invariant-culture decimal text, so keyword "10" matches id 108. Ids
        // of 0 are skipped, so an unmapped id never matches "0".
        if (entry.ProjectStatusId > 0 && entry.ProjectStatusId.ToString(System.Globalization.CultureInfo.InvariantCulture).Contains(kw, StringComparison.Ordinal)) return true;
        // Aliases are searched last, with the same case-insensitive substring test.
        foreach (var alias in entry.Aliases)
        {
            if (alias.Contains(kw, StringComparison.OrdinalIgnoreCase)) return true;
        }
        return false;
    }

    /// <summary>开发态势归一（防御）。</summary>
    private static string NormalizeDevStatus(string raw) => raw switch
    {
        "已开发" or "未开发" or "待更新" or "不开发" => raw,
        _ => "未开发"
    };

    /// <summary>
    /// Gives the string value of prop, or empty when the property is missing or is not a JSON
    /// string (numbers and null included).
    /// </summary>
    private static string Str(JsonElement obj, string prop)
        => obj.TryGetProperty(prop, out var el) && el.ValueKind == JsonValueKind.String ? el.GetString() ?? string.Empty : string.Empty;

    /// <summary>
    /// Gives prop as an int, or 0 when it is missing, not a number, or not representable as Int32,
    /// such as 1.5 or a value above Int32.MaxValue.
    /// </summary>
    private static int Int(JsonElement obj, string prop)
        => obj.TryGetProperty(prop, out var el) && el.ValueKind == JsonValueKind.Number && el.TryGetInt32(out var v) ? v : 0;
}
