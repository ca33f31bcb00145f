using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.Data;

/// <summary>
/// 宠物 JSON 数据集加载器 · 读取 <c>data/json/pets/pets.json</c> · 以 Model 为键。
/// 结果缓存于内存 · 经 <see cref="ClearCache"/> 清除。
/// 默认路径经 <see cref="DataFileResolver"/> 定位。
/// </summary>
public static class PetJsonLoader
{
    /// <summary>
    /// 宠物数据文件的默认相对路径。
    /// </summary>
    public const string DefaultPath = "data/json/pets/pets.json";

    private static Dictionary<string, PetJson>? _cache;

    /// <summary>
    /// 加载全表 · 以 <see cref="PetJson.Model"/> 为键。
    /// </summary>
    /// <param name="path">数据文件路径 · 默认 <see cref="DefaultPath"/>。</param>
    /// <param name="forceReload">为 true 时忽略缓存重新加载。</param>
    public static Dictionary<string, PetJson> LoadAll(string path = DefaultPath, bool forceReload = false)
    {
        // The cache ignores path: once filled, a call with a different path still returns the
        // first table unless forceReload is set.
        if (!forceReload && _cache != null) return _cache;
        if (string.IsNullOrEmpty(path))
            throw new ArgumentException("[#D1·PetJsonLoader] path 0 空", nameof(path));

        // 默认路径经 DataFileResolver 解析为实际文件位置。
        if (path == DefaultPath)
            path = DataFileResolver.Resolve(DefaultPath);
        if (!System.IO.File.Exists(path))
            throw new InvalidOperationException($"[#D1·PetJsonLoader] pets.json 不存在: {path} (cwd={Environment.CurrentDirectory})");

        var json = System.IO.File.ReadAllText(path);
        var dict = JsonSerializer.Deserialize<Dictionary<string, PetJson>>(json)
            ?? throw new InvalidOperationException($"[#D1·PetJsonLoader] JSON 反序列化 0 result: {path}");
        // An empty object is treated as a broken file, not as zero pets.
        if (dict.Count == 0)
            throw new InvalidOperationException($"[#D1·PetJsonLoader] pets.json 0 条目: {path}");

        // Model 字段缺失则以 key 补齐 · 与 key 不一致则 throw
        foreach (var (key, pet) in dict)
        {
            if (string.IsNullOrEmpty(key))
                throw new InvalidOperationException($"[#D1·PetJsonLoader] 模型 key 空");
            if (string.IsNullOrEmpty(pet.Model))
            {
                Console.WriteLine($"[#D1·PetJsonLoader·WARN] 模型字段空 · 沿 key 补: {key}");
                // Replacing a value under an existing key while enumerating does not change the
                // key set, so the foreach stays valid.
                dict[key] = pet with { Model = key };
            }
            else if (pet.Model != key)
            {
                throw new InvalidOperationException($"[#D1·PetJsonLoader] 模型字段与 key 不一致: key='{key}' Model='{pet.Model}'");
            }
        }

        Diagnostics.BattleDiag.V($"[#D1·PetJsonLoader] LoadAll 完工 · path={path} · count={dict.Count}");
        // The cache is set only after every entry passes the checks, so a failed load leaves the
        // previous cache in place.
        _cache = dict;
        return _cache;
    }

    /// <summary>
    /// 按 <see cref="PetJson.Model"/> key 取一条 · 未命中则抛 KeyNotFoundException。
    /// </summary>
    public static PetJson Get(string model, string path = DefaultPath)
    {
        var all = LoadAll(path);
        if (!all.TryGetValue(model, out var p))
            throw new KeyNotFoundException($"[#D1·PetJsonLoader] 模型 0 命中: {model} · 总 count={all.Count}");
        return p;
    }

    /// <summary>
    /// 返回 Source 为「千界」的宠物。
    /// </summary>
    public static IEnumerable<PetJson> GetAllQianjie(string path = DefaultPath)
    {
        // Iterates lazily: the table loads on the first MoveNext, not when this method is called.
        var all = LoadAll(path);
        foreach (var pet in all.Values)
        {
            if (pet.Source == "千界")
                yield return pet;
        }
    }

    /// <summary>
    /// 返回 Source 为「项目扩展」的宠物。
    /// </summary>
    public static IEnumerable<PetJson> GetAllProjectExtension(string path = DefaultPath)
    {
        var all = LoadAll(path);
        foreach (var pet in all.Values)
        {
            if (pet.Source == "项目扩展")
                yield return pet;
        }
    }

    /// <summary>清除缓存 · 下次调用 <see cref="LoadAll"/> 时重新加载。</summary>
    public static void ClearCache() => _cache = null;
}
