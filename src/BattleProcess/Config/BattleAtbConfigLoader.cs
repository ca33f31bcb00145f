/*
 * Turns a combatant's panel speed into an ATB rate using two tunable values, base_floor and
 * curve_span, read from a JSON config. Get loads the config once, behind a double-checked lock,
 * and caches it. Load falls back to defaults when the file is missing or unreadable, and clamps
 * whatever it reads into range. Reset clears the cache so the next Get reloads from disk, and
 * SetForTest installs a clamped copy of a given config. ComputeEffectiveRate pairs the cached
 * config with an anchor from ComputeSpeedAnchor.
 */
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Data;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Config;

/// <summary>
/// ATB 增量折算配置加载器。
/// 读取 data/json/global/battle_atb_config.json · 经 DataFileResolver 定位
/// · 缺文件或解析失败时回退默认值 30/140。
/// </summary>
public static class BattleAtbConfigLoader
{
    /// <summary>
    /// 配置文件的默认相对路径。
    /// </summary>
    private const string DefaultRelPath = "data/json/global/battle_atb_config.json";

    private static readonly object _lock = new();

    private static BattleAtbConfig? _cached;

    /// <summary>取缓存的配置 · 首次调用时加载。</summary>
    public static BattleAtbConfig Get()
    {
        // This lock-free fast path returns the cached instance once one exists.
        if (_cached is { } c) return c;
        lock (_lock)
        {
            // Checking again inside the lock lets concurrent first callers trigger only one load.
            if (_cached is not null) return _cached;
            _cached = Load(DataFileResolver.Resolve(DefaultRelPath));
            return _cached;
        }
    }

    /// <summary>
    /// 从指定路径加载配置 · 数值经有限性检查并钳制到合法区间。
    /// </summary>
    public static BattleAtbConfig Load(string jsonPath)
    {
        if (!File.Exists(jsonPath))
        {
            BattleLog.Warn($"[BattleAtbConfigLoader] 配置文件不存在 path={jsonPath} · 使用默认参数 ({BattleAtbConfig.DefaultBaseFloor}, {BattleAtbConfig.DefaultCurveSpan})");
            return new BattleAtbConfig();
        }
        try
        {
            var json = File.ReadAllText(jsonPath);
            // A JSON literal null yields defaults, and any fields absent from the file keep their
            // property initializers.
            var cfg = JsonSerializer.Deserialize<BattleAtbConfig>(json) ?? new BattleAtbConfig();
            // Non-finite values are replaced by the default and then clamped, so a base_floor of 2
            // becomes 5 and a curve_span of 1200 becomes 1000.
            cfg.BaseFloor = Math.Clamp(Sanitize(cfg.BaseFloor, BattleAtbConfig.DefaultBaseFloor), 5d, 500d);
            cfg.CurveSpan = Math.Clamp(Sanitize(cfg.CurveSpan, BattleAtbConfig.DefaultCurveSpan), 0d, 1000d);
            return cfg;
        }
        catch (Exception ex)
        {
            // Any read or parse exception produces a default config instead of propagating.
            BattleLog.Warn($"[BattleAtbConfigLoader] 配置解析失败 path={jsonPath} · 回退默认参数", ex);
            return new BattleAtbConfig();
        }
    }

    /// <summary>
    /// 非有限值(NaN/∞)回退为 fallback。
    /// </summary>
    private static double Sanitize(double v, double fallback) => double.IsFinite(v) ? v : fallback;

    /// <summary>清除缓存的配置。</summary>
    public static void Reset()
    {
        lock (_lock) { _cached = null; }
    }

    /// <summary>以给定配置的副本(经检查与钳制)替换缓存。</summary>
    public static void SetForTest(BattleAtbConfig config)
    {
        ArgumentNullException.ThrowIfNull(config);
        lock (_lock)
        {
            // The cache holds a new object, so later changes to the caller's instance do not reach
            // it.
            _cached = new BattleAtbConfig
            {
                SchemaVersion = config.SchemaVersion,
                Comment = config.Comment,
                BaseFloor = Math.Clamp(Sanitize(config.BaseFloor, BattleAtbConfig.DefaultBaseFloor), 5d, 500d),
                CurveSpan = Math.Clamp(Sanitize(config.CurveSpan, BattleAtbConfig.DefaultCurveSpan), 0d, 1000d),
            };
        }
    }

    /// <summary>
    /// 按房间等级计算速度锚点。
    /// <c>5·等级+30</c> · 等级至少按 1 计。
    /// </summary>
    public static double ComputeSpeedAnchor(int roomLevel)
    {
        // Levels of 0 or below count as 1, so the anchor is never below 35; level 4 gives 5·4+30 =
        // 50.
        return 5d * Math.Max(1, roomLevel) + 30d;
    }

    /// <summary>
    /// 计算有效折算倍率。
    /// <c>base_floor + curve_span·n/(n+A)</c> · 锚点非正时直接返回 n。
    /// </summary>
    public static double ComputeEffectiveRate(double panelSpeed, double speedAnchor, BattleAtbConfig? cfg = null)
    {
        // 负速度按 0 计
        var n = Math.Max(0d, panelSpeed);
        // ComputeSpeedAnchor never returns a non-positive value, so only callers passing their own
        // anchor reach this raw-speed return.
        if (speedAnchor <= 0d) return n;

        var c = cfg ?? BattleAtbConfigLoader.Get();
        // The rate rises from BaseFloor at speed 0 toward BaseFloor+CurveSpan; with the defaults,
        // speed 50 and anchor 50 give 30 + 140·0.5 = 100.
        return c.BaseFloor + c.CurveSpan * (n / (n + speedAnchor));
    }
}
