/*
 * Loads a sound table from JSON into a map of model to action to hash, plus two global hashes, and
 * serves lookups from it. Every public accessor calls EnsureLoaded first. EnsureLoaded loads at
 * most once under a lock guarded by a volatile flag, and it sets the flag even when loading
 * throws, so later calls see whatever was read before the failure. ProbeFile finds the file by
 * walking up from the application base directory and then trying the current directory. Any hash
 * that is not found comes back as 0.
 */
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Config;

/// <summary>
/// 战斗音效注册表 · 读取 data/json/sounds/sounds.json
/// · 按 model + action 查询音效 hash · 另提供击飞/保护音效 hash。
/// </summary>
public static class BattleSoundServerRegistry
{
    /// <summary>
    /// The map is filled only inside LoadSoundsJson under the lock and is read without a lock
    /// afterwards. Keys are stored exactly as written in the JSON, since only the queried key has
    /// '-' replaced.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, uint>> _byModel =
        new();

    /// <summary>
    /// 0 means the entry was absent, not numeric, or out of uint range.
    /// </summary>
    private static uint _flyAwayHash = 0;
    private static uint _protectHash = 0;

    /// <summary>
    /// Being volatile, the flag makes the unlocked check see the write made after loading finishes.
    /// </summary>
    private static volatile bool _loaded = false;
    private static readonly object _lock = new();

    /// <summary>
    /// 首次调用时加载 sounds.json · 加载失败仅记录错误。
    /// </summary>
    public static void EnsureLoaded()
    {
        if (_loaded) return;
        lock (_lock)
        {
            if (_loaded) return;
            try
            {
                // If parsing throws partway through, entries already added stay in the map and the
                // globals.
                LoadSoundsJson();
                BattleDiag.V("[BattleSoundServerRegistry·EnsureLoaded] models=" + _byModel.Count
                    + " flyAway=0x" + _flyAwayHash.ToString("X8")
                    + " protect=0x" + _protectHash.ToString("X8")
                    + " · 沿 PM A9 武器叮 + 跑步声预填");
            }
            catch (Exception ex)
            {
                BattleLog.Error("[BattleSoundServerRegistry·EnsureLoaded·ERROR] sounds.json 加载失败 · 战斗音效将缺失", ex);
            }
            finally
            {
                // Set once loading ends, even on failure, so a failed load is not retried; later
                // calls return with whatever was loaded.
                _loaded = true;
            }
        }
    }

    /// <summary>
    /// 按 model + action 查询音效 hash · 未命中返回 0。
    /// 先按完整 model 键(`-` 归一为 `_`)查 · 再按首个 `_` 之前的部分查。
    /// </summary>
    public static uint ResolveActionSoundHash(string modelKey, string action)
    {
        EnsureLoaded();
        if (string.IsNullOrEmpty(modelKey) || string.IsNullOrEmpty(action)) return 0;

        // '-' → '_' 归一化
        var normalized = modelKey.Replace('-', '_');

        // For a key like "a-b_c" the full lookup uses "a_b_c". The fallback takes the text before
        // the first underscore, "a", including underscores that came from hyphens.
        if (_byModel.TryGetValue(normalized, out var actDict))
        {
            if (actDict.TryGetValue(action, out var h))
            {
                BattleDiag.V($"[BattleSoundServerRegistry·ResolveActionSoundHash·HIT_FULL] modelKey='{modelKey}' normalized='{normalized}' action='{action}' → hash=0x{h:X8}");
                return h;
            }
        }

        // 去掉后缀 · 按基础 model 键重试
        var firstUnderscore = normalized.IndexOf('_');
        // Without an underscore, modelOnly equals normalized, so the second lookup repeats the
        // first.
        var modelOnly = firstUnderscore >= 0 ? normalized.Substring(0, firstUnderscore) : normalized;
        if (_byModel.TryGetValue(modelOnly, out var modelOnlyDict))
        {
            if (modelOnlyDict.TryGetValue(action, out var h2))
            {
                BattleDiag.V($"[BattleSoundServerRegistry·ResolveActionSoundHash·HIT_MODEL] modelKey='{modelKey}' modelOnly='{modelOnly}' action='{action}' → hash=0x{h2:X8}");
                return h2;
            }
        }

        // A miss returns 0, the same value callers get for a missing file.
        BattleDiag.V($"[BattleSoundServerRegistry·ResolveActionSoundHash·MISS] modelKey='{modelKey}' action='{action}' · 0 命中(sounds.json 缺 entry)");
        return 0;
    }

    /// <summary>
    /// Both accessors return 0 when the file or the matching entry was absent.
    /// </summary>
    public static uint GetFlyAwayHash() { EnsureLoaded(); return _flyAwayHash; }
    public static uint GetProtectHash() { EnsureLoaded(); return _protectHash; }

    /// <summary>
    /// 从 AppContext.BaseDirectory 起向上最多 8 层查找 relativePath · 再试当前目录 · 均未找到返回 null。
    /// </summary>
    private static string? ProbeFile(string relativePath)
    {
        var baseDir = AppContext.BaseDirectory;
        var dir = baseDir;
        // This checks the base directory and up to seven ancestors, stopping early at the
        // filesystem root.
        for (int i = 0; i < 8; i++)
        {
            var cand = Path.Combine(dir, relativePath);
            if (File.Exists(cand)) return cand;
            var parent = Directory.GetParent(dir);
            if (parent == null) break;
            dir = parent.FullName;
        }
        // The current directory is tried only after the upward walk fails.
        var fromCwd = Path.Combine(Directory.GetCurrentDirectory(), relativePath);
        if (File.Exists(fromCwd)) return fromCwd;
        return null;
    }

    /// <summary>
    /// 解析 sounds.json:顶层 {"击飞": {"文件": hash}, "保护": {"文件": hash}, {modelKey}: {action: hash}}。
    /// model 条目中的 "资源" 键与非数值项被忽略。
    /// </summary>
    private static void LoadSoundsJson()
    {
        // A missing file leaves every table empty, and EnsureLoaded still marks loading done.
        var path = ProbeFile(Path.Combine("data", "json", "sounds", "sounds.json"));
        if (path == null)
        {
            BattleDiag.V("[BattleSoundServerRegistry·LoadSoundsJson] 缺文件 · 0 hash 可用");
            return;
        }
        var json = File.ReadAllText(path);
        // The document is disposed at method exit, so hashes are copied into uints while it is
        // alive.
        using var doc = JsonDocument.Parse(json);
        var root = doc.RootElement;
        // A non-object root loads nothing without raising an error.
        if (root.ValueKind != JsonValueKind.Object) return;

        foreach (var prop in root.EnumerateObject())
        {
            var modelName = prop.Name;
            // Non-object values are skipped before the special-name checks, so those names must
            // also map to objects.
            if (prop.Value.ValueKind != JsonValueKind.Object) continue;

            // 击飞/保护 为全局音效
            if (modelName == "击飞")
            {
                // A non-numeric 文件 value leaves the hash at 0.
                if (prop.Value.TryGetProperty("文件", out var f) && f.ValueKind == JsonValueKind.Number)
                    _flyAwayHash = ParseHash(f);
                continue;
            }
            if (modelName == "保护")
            {
                if (prop.Value.TryGetProperty("文件", out var f) && f.ValueKind == JsonValueKind.Number)
                    _protectHash = ParseHash(f);
                continue;
            }

            // 其余为 model 条目 · {action: hash}
            var actDict = new Dictionary<string, uint>();
            foreach (var actProp in prop.Value.EnumerateObject())
            {
                // The 资源 key is excluded from the action map even when its value is numeric.
                if (actProp.Name == "资源") continue;
                if (actProp.Value.ValueKind != JsonValueKind.Number) continue;
                // A repeated action name keeps the last value, and an out-of-range number is
                // stored as 0 yet still counts toward the entry.
                actDict[actProp.Name] = ParseHash(actProp.Value);
            }
            // A model with no numeric actions is not added, and a repeated model name replaces the
            // earlier map.
            if (actDict.Count > 0) _byModel[modelName] = actDict;
        }
        BattleDiag.V($"[BattleSoundServerRegistry·LoadSoundsJson] 沿 path={path} loaded models={_byModel.Count} flyAway=0x{_flyAwayHash:X8}");
    }

    /// <summary>
    /// Fractional values, negatives and numbers beyond uint.MaxValue all yield 0, so 4294967296
    /// gives 0 while 4294967295 is kept.
    /// </summary>
    private static uint ParseHash(JsonElement el)
    {
        // 仅接受 uint 范围内的整数 · 否则为 0
        if (el.TryGetInt64(out var l) && l >= 0 && l <= uint.MaxValue) return (uint)l;
        return 0;
    }
}
