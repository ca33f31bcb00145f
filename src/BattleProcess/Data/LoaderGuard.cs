/*
 * Keeps two process-wide caches behind one lock so directory loaders can skip repeated disk reads.
 * One is a per-loader record of the directory and entry count last loaded. The other is a
 * per-directory map of raw *.json contents shared by every loader that reads that directory. A
 * loader calls TryGetCachedCount before loading and MarkLoaded afterwards; a non-negative count
 * means the earlier load of that same directory can be reused. Setting BATTLE_DATA_RELOAD bypasses
 * both caches, and Reset or ResetLoader drops records so the next load reads disk again.
 */
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using System.Collections.Concurrent;

namespace Lordemex.SharedLogic.BattleProcess.Data;

/// <summary>
/// 同 dir 重复 IO 守门 · 记录各 loader 已加载的 dir 与条目数,命中则跳过重读。
/// 设 BATTLE_DATA_RELOAD=1(或 true)时跳过缓存,强制重读。
/// </summary>
public static class LoaderGuard
{
    // loaderId → (dir, count, loadedAt)
    private static readonly Dictionary<string, CacheEntry> _state = new();
    private static readonly object _lock = new();

    // 公共 raw json buffer · dir → (path → content) · 多个 loader 共用同 dir 时只读一次
    private static readonly Dictionary<string, Dictionary<string, string>> _rawJsonBuffers = new();

    public static bool ReloadEnabled
    {
        get
        {
            var v = Environment.GetEnvironmentVariable("BATTLE_DATA_RELOAD");
            if (string.IsNullOrEmpty(v)) return false;
            // The variable is read on every call, so changing it at runtime takes effect at once;
            // "1" or any casing of "true" enables reload, while values such as "yes" or " 1" do
            // not.
            return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// 命中缓存返回缓存的条目数;未命中、参数空或重载开启时返回 -1。
    /// </summary>
    public static int TryGetCachedCount(string loaderId, string dir)
    {
        if (string.IsNullOrEmpty(loaderId) || string.IsNullOrEmpty(dir)) return -1;
        if (ReloadEnabled)
        {
            BattleDiag.V($"[LoaderGuard·RELOAD-ON] loader={loaderId} dir={dir} · BATTLE_DATA_RELOAD=1 启 dev 重载 · 真跑 IO");
            return -1;
        }
        lock (_lock)
        {
            if (_state.TryGetValue(loaderId, out var entry))
            {
                // The directory match is an exact string comparison, so a record for config/
                // misses a query for config, and the caller gets -1 and loads again.
                if (entry.Dir == dir)
                {
                    BattleDiag.V($"[LoaderGuard·CACHE-HIT] loader={loaderId} dir={dir} cachedCount={entry.Count} loadedAt={entry.LoadedAt:HH:mm:ss} · 跳真 IO(沿 IC-PERF-A1 幂等守门)");
                    return entry.Count;
                }
            }
        }
        return -1;
    }

    /// <summary>loader 加载完成后记录 dir 与条目数。</summary>
    public static void MarkLoaded(string loaderId, string dir, int count)
    {
        if (string.IsNullOrEmpty(loaderId) || string.IsNullOrEmpty(dir)) return;
        lock (_lock)
        {
            // This overwrites any earlier record for the same loader, so only the directory loaded
            // most recently per loader is remembered.
            _state[loaderId] = new CacheEntry(dir, count, DateTime.Now);
        }
        BattleDiag.V($"[LoaderGuard·MARK] loader={loaderId} dir={dir} count={count} · 下次同 dir 跳真 IO");
    }

    public static void Reset()
    {
        int cleared, bufCleared;
        lock (_lock)
        {
            cleared = _state.Count;
            bufCleared = _rawJsonBuffers.Count;
            _state.Clear();
            _rawJsonBuffers.Clear();
        }
        BattleDiag.V($"[LoaderGuard·RESET] 清 {cleared} loader 缓存 + {bufCleared} raw json buffer · 下次 LoadFromDirectory 真跑");
    }

    /// <summary>
    /// 读取 dir 下全部 *.json 内容(path → content)并缓存,后续调用复用。
    /// dir 空或不存在时返回空字典;重载开启时每次重读且不写缓存。
    /// </summary>
    public static IReadOnlyDictionary<string, string> GetOrLoadRawJsons(string dir)
    {
        if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
        {
            // A fresh empty dictionary is returned and nothing is cached, so a directory created
            // later is still read on a later call.
            return new Dictionary<string, string>();
        }
        if (ReloadEnabled)
        {
            BattleDiag.V($"[LoaderGuard·RAW-RELOAD] dir={dir} · BATTLE_DATA_RELOAD=1 真重读");
            return LoadRawJsonsInternal(dir);
        }
        lock (_lock)
        {
            if (_rawJsonBuffers.TryGetValue(dir, out var cached))
            {
                BattleDiag.V($"[LoaderGuard·RAW-HIT] dir={dir} fileCount={cached.Count} · 跳真 IO(沿 IC-PERF-A2 共享 buffer)");
                return cached;
            }
        }
        // The files are read outside the lock, and the result is stored afterwards under the exact
        // directory string that was passed in.
        var loaded = LoadRawJsonsInternal(dir);
        lock (_lock)
        {
            _rawJsonBuffers[dir] = loaded;
        }
        BattleDiag.V($"[LoaderGuard·RAW-LOAD] dir={dir} fileCount={loaded.Count} · 真 File.ReadAllText × {loaded.Count}(后续 loader 复用)");
        return loaded;
    }

    private static Dictionary<string, string> LoadRawJsonsInternal(string dir)
    {
        // 读 dir 内全部 *.json → path → content · 单个文件失败只记日志
        var dict = new Dictionary<string, string>();
        foreach (var p in Directory.EnumerateFiles(dir, "*.json"))
        {
            try
            {
                // Keys are full paths as returned by EnumerateFiles; a file that fails to read is
                // logged and left out, so the result can hold fewer entries than the directory has
                // files.
                dict[p] = File.ReadAllText(p);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[LoaderGuard·RAW-LOAD-FAIL] file={p} · {ex.GetType().Name} · {ex.Message}");
            }
        }
        return dict;
    }

    /// <summary>清除单个 loader 的缓存记录。</summary>
    public static void ResetLoader(string loaderId)
    {
        if (string.IsNullOrEmpty(loaderId)) return;
        lock (_lock)
        {
            _state.Remove(loaderId);
        }
        BattleDiag.V($"[LoaderGuard·RESET-ONE] loader={loaderId} 缓存清 · 下次 LoadFromDirectory 真跑");
    }

    /// <summary>返回 (loaderId → dir, count, loadedAt) 缓存快照。</summary>
    public static IReadOnlyDictionary<string, (string Dir, int Count, DateTime LoadedAt)> Snapshot()
    {
        lock (_lock)
        {
            var dict = new Dictionary<string, (string, int, DateTime)>(_state.Count);
            foreach (var kv in _state)
            {
                // The records are copied into a new dictionary while the lock is held, so the
                // caller can enumerate it while other threads mark or reset loaders.
                dict[kv.Key] = (kv.Value.Dir, kv.Value.Count, kv.Value.LoadedAt);
            }
            return dict;
        }
    }

    private readonly struct CacheEntry
    {
        public readonly string Dir;
        public readonly int Count;
        public readonly DateTime LoadedAt;

        public CacheEntry(string dir, int count, DateTime loadedAt)
        {
            Dir = dir;
            Count = count;
            LoadedAt = loadedAt;
        }
    }
}
