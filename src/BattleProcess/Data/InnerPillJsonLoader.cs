/*
 * Reads a JSON object of inner-pill entries keyed by name into a process-wide cached dictionary,
 * checks each entry's Name against its key, and serves lookups by name or by category. LoadAll
 * does the disk work and fills _cache. Get and GetByCategory call LoadAll, so the first lookup
 * triggers the load, and later calls reuse the cache until ClearCache runs or forceReload is
 * passed. A missing, empty or inconsistent file raises an exception instead of yielding a partial
 * result.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Data;

/// <summary>
/// Shape of one entry; JSON fields that are absent keep these defaults, so a missing Name arrives
/// as empty and is repaired by LoadAll.
/// </summary>
public record InnerPillJson
{
    [JsonPropertyName("名称")]
    public string Name { get; init; } = string.Empty;

    [JsonPropertyName("类别")]
    public string Category { get; init; } = string.Empty;

    [JsonPropertyName("技能加成")]
    public Dictionary<string, string>? Bonuses { get; init; }

    [JsonPropertyName("公式")]
    public string Formula { get; init; } = string.Empty;

    [JsonPropertyName("_source_line")]
    public int? SourceLine { get; init; }

    [JsonPropertyName("_source")]
    public string Source { get; init; } = "千界";
}

/// <summary>
/// inner_pills.json 加载器。格式 `{ "<名称>": {名称,类别,技能加成,公式,_source_line,_source} }`。
/// 默认路径 `data/json/items/inner_pills.json`,经 DataFileResolver 解析。
/// </summary>
public static class InnerPillJsonLoader
{
    public const string DefaultPath = "data/json/items/inner_pills.json";

    private static Dictionary<string, InnerPillJson>? _cache;

    public static Dictionary<string, InnerPillJson> LoadAll(
        string path = DefaultPath,
        bool forceReload = false)
    {
        if (!forceReload && _cache != null) return _cache;

        if (string.IsNullOrEmpty(path))
            throw new ArgumentException("[#D5·InnerPillJsonLoader] path 0 空", nameof(path));
        // Only the literal default path is sent through DataFileResolver; any other path is used
        // as given, relative to the current directory.
        if (path == DefaultPath)
        {
            path = DataFileResolver.Resolve(DefaultPath);
        }
        if (!File.Exists(path))
            throw new InvalidOperationException(
                $"[#D5·InnerPillJsonLoader] inner_pills.json 0 在: {path} (cwd={Environment.CurrentDirectory})");

        var json = File.ReadAllText(path);
        var dict = JsonSerializer.Deserialize<Dictionary<string, InnerPillJson>>(json)
            ?? throw new InvalidOperationException(
                "[#D5·InnerPillJsonLoader] JSON 反序列化 0 result: " + path);

        if (dict.Count == 0)
            throw new InvalidOperationException(
                "[#D5·InnerPillJsonLoader] inner_pills.json 0 条目: " + path);

        foreach (var (key, value) in dict)
        {
            if (string.IsNullOrEmpty(key))
                throw new InvalidOperationException("[#D5·InnerPillJsonLoader] 名称 key 空");

            // An empty Name is filled from the key with a warning, while a non-empty Name that
            // differs from the key is fatal, so after loading every entry's Name equals its key.
            if (string.IsNullOrEmpty(value.Name))
            {
                Console.WriteLine($"[#D5·InnerPillJsonLoader·WARN] 名称字段空 · 沿 key 补: {key}");
                dict[key] = value with { Name = key };
            }
            else if (value.Name != key)
            {
                throw new InvalidOperationException(
                    $"[#D5·InnerPillJsonLoader] 名称 vs key 不一致: key='{key}' Name='{value.Name}'");
            }
        }

        BattleDiag.V($"[#D5·InnerPillJsonLoader] LoadAll 完工 · path={path} · count={dict.Count}");
        _cache = dict;
        return _cache;
    }

    public static InnerPillJson Get(string name, string path = DefaultPath)
    {
        var dict = LoadAll(path);
        if (!dict.TryGetValue(name, out var entry))
            throw new KeyNotFoundException(
                $"[#D5·InnerPillJsonLoader] 内丹 0 命中: {name} · 总 count={dict.Count}");
        return entry;
    }

    /// <summary>
    /// 按类别筛选内丹条目。
    /// </summary>
    public static IEnumerable<InnerPillJson> GetByCategory(string category, string path = DefaultPath)
    {
        var dict = LoadAll(path);
        // The category comparison is exact and ordinal, and the query is lazy, so it runs against
        // the dictionary only when enumerated.
        return dict.Values.Where(p => p.Category == category);
    }

    /// <summary>清缓存 · 下次 LoadAll 重新读盘。</summary>
    public static void ClearCache() => _cache = null;
}
