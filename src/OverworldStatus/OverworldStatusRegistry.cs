/*
 * Builds, on first use, a map from status id to definition by reflecting over the executing
 * assembly. It creates each concrete type that implements IOverworldStatusDef and has a public
 * parameterless constructor, validates it, and rejects duplicate ids. Get, All and RegisteredIds
 * all start that build on their first call, and double-checked locking makes it happen at most
 * once. If the build throws, _defs stays null, so the next call scans and validates again.
 */
using System.Reflection;

namespace Lordemex.SharedLogic.OverworldStatus;

/// <summary>大地图状态定义注册表（新态=加一定义类·本类零改动）。
/// 首次访问时扫描本程序集所有 IOverworldStatusDef 实现 → 校验（撞号/名称/图标/描述/标签/时长）→ 登记。
/// id 段按大地图号段（摄妖香 id 落 1001+·与头饰 10001+ 天然防撞号）。</summary>
public static class OverworldStatusRegistry
{
    public const int IdSegmentMin = 1001;
    private static readonly object _lock = new();
    private static Dictionary<int, IOverworldStatusDef>? _defs;

    private static Dictionary<int, IOverworldStatusDef> Defs()
    {
        // Checked without the lock. _defs is assigned only after the whole dictionary is filled,
        // so a reader never sees a partly built map.
        if (_defs is not null) return _defs;
        lock (_lock)
        {
            if (_defs is not null) return _defs;
            var d = new Dictionary<int, IOverworldStatusDef>();
            foreach (var t in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (t.IsAbstract || t.IsInterface) continue;
                if (!typeof(IOverworldStatusDef).IsAssignableFrom(t)) continue;
                // GetConstructor with no binding flags finds only public instance constructors. A
                // definition without one is skipped silently and never registered.
                if (t.GetConstructor(Type.EmptyTypes) is null) continue;
                var def = (IOverworldStatusDef)Activator.CreateInstance(t)!;
                Validate(def);
                // Runs after Validate, so an invalid definition throws before the duplicate check.
                if (d.ContainsKey(def.StatusId))
                    throw new InvalidOperationException($"[OverworldStatus] 状态 id 撞号 {def.StatusId}({def.Name} vs {d[def.StatusId].Name})");
                d[def.StatusId] = def;
            }
            _defs = d;
            return _defs;
        }
    }

    private static void Validate(IOverworldStatusDef def)
    {
        var who = $"状态 {def.StatusId}({def.Name})";
        // An id of 1000 throws here, while 1001 passes.
        if (def.StatusId < IdSegmentMin) throw new InvalidOperationException($"[OverworldStatus] {who} id 须 ≥ {IdSegmentMin}(大地图号段)");
        if (string.IsNullOrWhiteSpace(def.Name)) throw new InvalidOperationException($"[OverworldStatus] {who} 名称缺");
        if (string.IsNullOrWhiteSpace(def.IconRef)) throw new InvalidOperationException($"[OverworldStatus] {who} 图标缺");
        if (string.IsNullOrWhiteSpace(def.Description)) throw new InvalidOperationException($"[OverworldStatus] {who} 描述缺");
        if (def.DispelTags is null || def.DispelTags.Length == 0) throw new InvalidOperationException($"[OverworldStatus] {who} 驱散标签缺");
        // A Timed definition needs a positive default duration. Other models may use 0, as the
        // stored-amount pools do.
        if (def.DurationModel == StatusDurationModel.Timed && def.DefaultDurationSec <= 0) throw new InvalidOperationException($"[OverworldStatus] {who} 计时类必有 默认时长秒 > 0");
    }

    public static IOverworldStatusDef? Get(int statusId) => Defs().TryGetValue(statusId, out var d) ? d : null;
    /// <summary>
    /// ToArray copies the values, so callers cannot change the cached dictionary.
    /// </summary>
    public static IReadOnlyCollection<IOverworldStatusDef> All() => Defs().Values.ToArray();
    /// <summary>已注册 id 集合。</summary>
    public static IReadOnlyCollection<int> RegisteredIds() => Defs().Keys.ToArray();
}
