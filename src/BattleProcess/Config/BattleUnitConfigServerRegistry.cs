/*
 * Resolves per-model attack timing, screen-shake flags and attack offsets from three JSON files
 * (attack_frame, attack_distance, weapon_alias), found by probing upward from the app directory.
 * Each public resolver first calls EnsureLoaded, which parses the files once per process under a
 * lock; later calls read the resulting static tables. A key of the form "model-zl" is split at its
 * first dash, and the zl part is passed through the alias table. Lookups then fall back from the
 * zl-specific entry to the model entry to the built-in defaults, and a missing file just leaves
 * those defaults in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Config
{
    /// <summary>
    /// 战斗单位配置服务端 registry · 沿 disease_registry.cs static class 范式 1:1
    /// 沿 server/scripts/battle_units/load_unit_config.py 1:1 字段对齐
    /// 4 规则 PURE · Furina 沿 bootstrap InitializeFrame:D / InitializeDistance:N
    /// 攻击帧预算便携化 · 沿 lua wait_time 差值链审计
    /// </summary>
    public static class BattleUnitConfigServerRegistry
    {

        /// <summary>
        /// One attack_frame.json entry. A null field means "not set at this level", so resolvers
        /// keep the value from the outer level. ByZl holds nested entries per weapon-class name,
        /// and ByZlShake holds shake-only overrides per class.
        /// </summary>
        public sealed class FrameConfig
        {
            public int? Frame { get; set; }
            public float? Delay { get; set; }
            public int? FinalFrame { get; set; }
            public bool? Shake { get; set; }
            public Dictionary<string, FrameConfig> ByZl { get; } = new Dictionary<string, FrameConfig>();
            public Dictionary<string, bool> ByZlShake { get; } = new Dictionary<string, bool>();
        }

        /// <summary>
        /// One group from attack_distance.json. Every key listed in Models or ModelZlPairs resolves
        /// to the same Offset, and Line is only echoed in diagnostics.
        /// </summary>
        public sealed class DistanceGroup
        {
            public (float x, float y) Offset { get; set; }
            public string Line { get; set; } = string.Empty;
            public HashSet<string> Models { get; } = new HashSet<string>();
            public List<(string model, string zl)> ModelZlPairs { get; } = new List<(string, string)>();
        }

        /// <summary>
        /// Built-in values used when a file, section or key is absent. LoadAttackFrame and
        /// LoadAttackDistance overwrite them from each file's "default" object.
        /// </summary>
        private static int _defaultFrame = 2;
        private static float _defaultDelay = 1.25f;
        private static int _defaultFinalFrame = 0;
        private static bool _defaultShake = false;
        private static (float x, float y) _defaultDistance = (50f, 25f);

        /// <summary>
        /// Filled once by the loaders and only read after that. Nothing in this class clears them,
        /// so they are not reloaded within the process.
        /// </summary>
        private static readonly Dictionary<string, FrameConfig> _frameByModel = new();
        private static readonly List<DistanceGroup> _distanceGroups = new();
        private static readonly Dictionary<string, string> _zlAlias = new();
        /// <summary>
        /// Declared volatile so that the unlocked check in EnsureLoaded sees the flag once another
        /// thread sets it inside the lock.
        /// </summary>
        private static volatile bool _loaded;
        private static readonly object _lock = new();

        /// <summary>
        /// 懒加载 · 首次调用时加载全部配置 · 之后直接返回
        /// </summary>
        public static void EnsureLoaded()
        {
            // This is the fast path once loading is done. The second check inside the lock stops
            // two threads that both got past this point from loading twice, which would append
            // every distance group a second time.
            if (_loaded) return;
            lock (_lock)
            {
                if (_loaded) return;
                // The flag is set once loading ends, even when it throws, so a failed load is never
                // retried; the registry then keeps whatever was parsed before the exception plus the
                // defaults.
                try
                {
                    // The loaders run in turn, so an exception in one skips those after it. For
                    // example, a malformed attack_frame.json also leaves the distance groups and
                    // the alias table empty.
                    LoadAttackFrame();
                    LoadAttackDistance();
                    LoadWeaponAlias();
                    BattleDiag.V($"[BattleUnitConfigServerRegistry·EnsureLoaded] frame_models={_frameByModel.Count} distance_groups={_distanceGroups.Count} zl_alias={_zlAlias.Count} · 沿 PM A7 服务端预算化");
                }
                catch (Exception ex)
                {
                    BattleLog.Error("[BattleUnitConfigServerRegistry·EnsureLoaded·ERROR] battle_unit_config.json 加载失败 · fallback 内置 default(避战斗瘫)", ex);
                }
                finally
                {
                    _loaded = true;
                }
            }
        }

        /// <summary>
        /// "用亵渎 5 秒" 即 5 秒施法期 · 服务端 AttackSkill.cs 沿本方法算预算 · 60fps 服务端 simStep
        /// </summary>
        /// <param name="modelKey">"model_zl" 形式 · 沿 ModelZlToModelKey(narbydomina-小动物 等)</param>
        /// <param name="fps">默认 60fps · 沿 SimRuntimeContext.DefaultSimulationFrameRate</param>
        public static double ResolveAttackFrameSeconds(string modelKey, double fps = 60)
        {
            EnsureLoaded();
            // Null or empty keys go straight to the defaults: 2 frames × 1.25 delay / 60 fps ≈
            // 0.042 s, unless attack_frame.json changed those defaults.
            if (string.IsNullOrEmpty(modelKey))
            {
                BattleDiag.V($"[BattleUnitConfigServerRegistry·ResolveAttackFrameSeconds·FALLBACK] modelKey null · default frame={_defaultFrame} delay={_defaultDelay}");
                return _defaultFrame * _defaultDelay / fps;
            }
            var split = SplitModelKey(modelKey);
            var model = split.model;
            var zl = split.zl;
            // Only the zl part is alias-resolved; the model part is looked up exactly as written.
            zl = ResolveZlAlias(zl);
            int frame = _defaultFrame; float delay = _defaultDelay;
            // Precedence is zl entry over model entry over default, field by field. For example, a
            // zl entry that sets only frame keeps the model's delay. A model missing from the
            // table uses the defaults even when it has a zl.
            if (_frameByModel.TryGetValue(model, out var fc))
            {
                if (fc.Frame.HasValue) frame = fc.Frame.Value;
                if (fc.Delay.HasValue) delay = fc.Delay.Value;
                if (!string.IsNullOrEmpty(zl) && fc.ByZl.TryGetValue(zl, out var nested))
                {
                    if (nested.Frame.HasValue) frame = nested.Frame.Value;
                    if (nested.Delay.HasValue) delay = nested.Delay.Value;
                }
            }
            // A negative frame count is taken by its magnitude. For example, frame -6 with delay
            // 1.5 at 60 fps gives 6 × 1.5 / 60 = 0.15 s. fps is used as given: 0 makes the result
            // infinite, or NaN when the product is 0.
            double sec = (frame < 0 ? Math.Abs(frame) : frame) * delay / fps;
            BattleDiag.V($"[BattleUnitConfigServerRegistry·ResolveAttackFrameSeconds] modelKey='{modelKey}' model='{model}' zl='{zl}' frame={frame} delay={delay:F2} fps={fps} → attack_frame_seconds={sec:F3}");
            return sec;
        }

        /// <summary>
        /// 沿 lua _MODEL_SHAKE 1:1 · 部分冲击系 unit(莪徽使 zl=冲击系)沿 _shake=false(避画面抖动)
        /// </summary>
        public static bool ResolveShake(string modelKey, int weaponSubClass = 0)
        {
            EnsureLoaded();
            if (string.IsNullOrEmpty(modelKey)) return _defaultShake;
            var split = SplitModelKey(modelKey);
            var model = split.model;
            var zl = split.zl;
            // The weapon subclass number is used only when the key's zl part is empty and the
            // number is positive. It is mapped to a name and then, like a zl taken from the key,
            // passed through the alias table.
            if (string.IsNullOrEmpty(zl) && weaponSubClass > 0) zl = SubClassToZl(weaponSubClass);
            zl = ResolveZlAlias(zl);
            bool shake = _defaultShake;
            // Same precedence as the timing lookup, except that the zl override comes from
            // ByZlShake, not from the nested ByZl entries.
            if (_frameByModel.TryGetValue(model, out var fc))
            {
                if (fc.Shake.HasValue) shake = fc.Shake.Value;
                if (!string.IsNullOrEmpty(zl) && fc.ByZlShake.TryGetValue(zl, out var nestedShake)) shake = nestedShake;
            }
            BattleDiag.V($"[BattleUnitConfigServerRegistry·ResolveShake] modelKey='{modelKey}' weaponSub={weaponSubClass} model='{model}' zl='{zl}' → shake={shake}");
            return shake;
        }

        /// <summary>
        /// Maps subclass numbers 1 to 18 to fixed weapon-class names. Any other number gives an
        /// empty string, which ResolveShake then treats as having no zl.
        /// </summary>
        private static string SubClassToZl(int sub) => sub switch
        {
            1 => "枪矛", 2 => "斧钺", 3 => "剑", 4 => "双短剑", 5 => "飘带",
            6 => "爪刺", 7 => "扇", 8 => "魔棒", 9 => "锤", 10 => "鞭",
            11 => "环圈", 12 => "刀", 13 => "法杖", 14 => "弓弩", 15 => "宝珠",
            16 => "巨剑", 17 => "伞", 18 => "灯笼", _ => ""
        };

        /// <summary>沿 content-readable 嵌套 (model, zl) 二层覆盖 distance · fallback-info</summary>
        public static (float x, float y) ResolveAttackOffset(string modelKey)
        {
            EnsureLoaded();
            if (string.IsNullOrEmpty(modelKey)) return _defaultDistance;
            var split = SplitModelKey(modelKey);
            var model = split.model;
            var zl = split.zl;
            zl = ResolveZlAlias(zl);
            // Groups are tried in file order and the first match wins. Within a group, an exact
            // (model, zl) pair is checked before a model-only match, but an earlier group's
            // model-only match beats a later group's exact pair.
            foreach (var g in _distanceGroups)
            {
                foreach (var pair in g.ModelZlPairs)
                {
                    // The alias-resolved zl must equal the pair's zl exactly. A key without a dash
                    // therefore matches only pairs whose zl was empty or null in the file, since
                    // both are stored as empty.
                    if (pair.model == model && pair.zl == zl)
                    {
                        BattleDiag.V($"[BattleUnitConfigServerRegistry·ResolveAttackOffset·HIT_PAIR] modelKey='{modelKey}' → offset=({g.Offset.x},{g.Offset.y}) · 沿 {g.Line}");
                        return g.Offset;
                    }
                }
                if (g.Models.Contains(model))
                {
                    BattleDiag.V($"[BattleUnitConfigServerRegistry·ResolveAttackOffset·HIT_MODEL] modelKey='{modelKey}' → offset=({g.Offset.x},{g.Offset.y}) · 沿 {g.Line}");
                    return g.Offset;
                }
            }
            BattleDiag.V($"[BattleUnitConfigServerRegistry·ResolveAttackOffset·FALLBACK] modelKey='{modelKey}' 0 命中 → default=({_defaultDistance.x},{_defaultDistance.y})");
            return _defaultDistance;
        }

        /// <summary>
        /// Returns the mapped name when zl is a key in weapon_alias.json, and otherwise zl
        /// unchanged; null and empty values pass through. Only one step is taken, so an alias whose
        /// target is itself an alias is not followed further.
        /// </summary>
        public static string ResolveZlAlias(string zl)
        {
            EnsureLoaded();
            if (string.IsNullOrEmpty(zl)) return zl;
            return _zlAlias.TryGetValue(zl, out var alias) ? alias : zl;
        }

        // ========================================================================
        // 沿 Furina bootstrap InitializeFrame:D / InitializeDistance:N 1:1
        // ========================================================================

        private static string? ProbeFile(string relativePath)
        {
            // Checks the app base directory and up to seven of its ancestors, stopping early at
            // the filesystem root, then the current working directory. It returns the first
            // existing file, or null if none is found.
            var baseDir = AppContext.BaseDirectory;
            var dir = baseDir;
            for (int i = 0; i < 8; i++)
            {
                var candidate = Path.Combine(dir, relativePath);
                if (File.Exists(candidate)) return candidate;
                var parent = Directory.GetParent(dir);
                if (parent == null) break;
                dir = parent.FullName;
            }
            var cwd = Path.Combine(Directory.GetCurrentDirectory(), relativePath);
            if (File.Exists(cwd)) return cwd;
            return null;
        }

        private static void LoadAttackFrame()
        {
            // A missing file is not an error: the defaults and empty tables stay as they are.
            var path = ProbeFile(Path.Combine("data", "json", "battle_units", "attack_frame.json"));
            if (path == null)
            {
                BattleDiag.V($"[BattleUnitConfigServerRegistry·LoadAttackFrame] 缺文件 · 沿 default fallback");
                return;
            }
            var raw = File.ReadAllText(path);
            // Malformed JSON throws here and is caught by EnsureLoaded, which leaves the defaults
            // as they were.
            using var doc = JsonDocument.Parse(raw);
            var root = doc.RootElement;
            if (root.TryGetProperty("default", out var dflt))
            {
                // Each default is taken only when present with the expected JSON kind. For
                // example, "frame": "3" as a string is ignored, while a non-integer number such as
                // 2.5 makes GetInt32 throw.
                if (dflt.TryGetProperty("frame", out var f) && f.ValueKind == JsonValueKind.Number) _defaultFrame = f.GetInt32();
                if (dflt.TryGetProperty("delay", out var d) && d.ValueKind == JsonValueKind.Number) _defaultDelay = d.GetSingle();
                if (dflt.TryGetProperty("final_frame", out var ff) && ff.ValueKind == JsonValueKind.Number) _defaultFinalFrame = ff.GetInt32();
                if (dflt.TryGetProperty("shake", out var sh) && (sh.ValueKind == JsonValueKind.True || sh.ValueKind == JsonValueKind.False)) _defaultShake = sh.GetBoolean();
            }
            if (root.TryGetProperty("models", out var models))
            {
                foreach (var p in models.EnumerateObject())
                {
                    var entry = ParseFrameConfig(p.Value);
                    _frameByModel[p.Name] = entry;
                }
            }
            BattleDiag.V($"[BattleUnitConfigServerRegistry·LoadAttackFrame] 沿 path={path} loaded models={_frameByModel.Count}");
        }

        /// <summary>
        /// Parses one entry recursively: nested by_zl entries have the same shape, so they can
        /// carry their own frame, delay and shake. Values of the wrong kind are skipped instead of
        /// failing the file.
        /// </summary>
        private static FrameConfig ParseFrameConfig(JsonElement el)
        {
            var cfg = new FrameConfig();
            if (el.TryGetProperty("frame", out var f) && f.ValueKind == JsonValueKind.Number) cfg.Frame = f.GetInt32();
            if (el.TryGetProperty("delay", out var d) && d.ValueKind == JsonValueKind.Number) cfg.Delay = d.GetSingle();
            if (el.TryGetProperty("final_frame", out var ff) && ff.ValueKind == JsonValueKind.Number) cfg.FinalFrame = ff.GetInt32();
            if (el.TryGetProperty("shake", out var sh) && (sh.ValueKind == JsonValueKind.True || sh.ValueKind == JsonValueKind.False)) cfg.Shake = sh.GetBoolean();
            if (el.TryGetProperty("by_zl", out var byZl) && byZl.ValueKind == JsonValueKind.Object)
            {
                foreach (var p in byZl.EnumerateObject())
                {
                    cfg.ByZl[p.Name] = ParseFrameConfig(p.Value);
                }
            }
            // Non-boolean values inside by_zl_shake are dropped one at a time, so the rest of the
            // map still loads.
            if (el.TryGetProperty("by_zl_shake", out var byZlShake) && byZlShake.ValueKind == JsonValueKind.Object)
            {
                foreach (var p in byZlShake.EnumerateObject())
                {
                    if (p.Value.ValueKind == JsonValueKind.True || p.Value.ValueKind == JsonValueKind.False)
                        cfg.ByZlShake[p.Name] = p.Value.GetBoolean();
                }
            }
            return cfg;
        }

        private static void LoadAttackDistance()
        {
            var path = ProbeFile(Path.Combine("data", "json", "battle_units", "attack_distance.json"));
            if (path == null)
            {
                BattleDiag.V($"[BattleUnitConfigServerRegistry·LoadAttackDistance] 缺文件 · 沿 default fallback");
                return;
            }
            var raw = File.ReadAllText(path);
            using var doc = JsonDocument.Parse(raw);
            var root = doc.RootElement;
            if (root.TryGetProperty("default", out var dflt))
            {
                // Unlike the frame file, these fields are read with GetProperty and GetSingle. A
                // missing x, y or offset, or a non-number value, therefore throws and stops
                // loading at that group; groups added before it remain.
                _defaultDistance = (dflt.GetProperty("x").GetSingle(), dflt.GetProperty("y").GetSingle());
            }
            if (root.TryGetProperty("groups", out var groups))
            {
                foreach (var g in groups.EnumerateArray())
                {
                    var group = new DistanceGroup
                    {
                        Line = g.TryGetProperty("_line", out var line) ? (line.GetString() ?? string.Empty) : string.Empty,
                        Offset = (g.GetProperty("offset").GetProperty("x").GetSingle(), g.GetProperty("offset").GetProperty("y").GetSingle())
                    };
                    // Empty model names are skipped. A JSON null makes GetString return null, so
                    // it is skipped too.
                    if (g.TryGetProperty("models", out var models))
                    {
                        foreach (var m in models.EnumerateArray())
                        {
                            var ms = m.GetString();
                            if (!string.IsNullOrEmpty(ms)) group.Models.Add(ms);
                        }
                    }
                    if (g.TryGetProperty("model_zl_pairs", out var pairs))
                    {
                        foreach (var pr in pairs.EnumerateArray())
                        {
                            // Each pair needs both model and zl properties; a null value is stored
                            // as an empty string.
                            group.ModelZlPairs.Add((pr.GetProperty("model").GetString() ?? string.Empty, pr.GetProperty("zl").GetString() ?? string.Empty));
                        }
                    }
                    // Groups are appended in file order, and that order sets ResolveAttackOffset's
                    // precedence.
                    _distanceGroups.Add(group);
                }
            }
            BattleDiag.V($"[BattleUnitConfigServerRegistry·LoadAttackDistance] 沿 path={path} loaded groups={_distanceGroups.Count}");
        }

        private static void LoadWeaponAlias()
        {
            var path = ProbeFile(Path.Combine("data", "json", "battle_units", "weapon_alias.json"));
            if (path == null)
            {
                BattleDiag.V($"[BattleUnitConfigServerRegistry·LoadWeaponAlias] 缺文件 · 沿空表");
                return;
            }
            var raw = File.ReadAllText(path);
            using var doc = JsonDocument.Parse(raw);
            var root = doc.RootElement;
            // Only string-valued entries under "aliases" are kept. If "aliases" is missing or is
            // not an object, the alias table stays empty and zl names pass through unchanged.
            if (root.TryGetProperty("aliases", out var aliases) && aliases.ValueKind == JsonValueKind.Object)
            {
                foreach (var p in aliases.EnumerateObject())
                {
                    if (p.Value.ValueKind == JsonValueKind.String)
                        _zlAlias[p.Name] = p.Value.GetString() ?? string.Empty;
                }
            }
            BattleDiag.V($"[BattleUnitConfigServerRegistry·LoadWeaponAlias] 沿 path={path} loaded aliases={_zlAlias.Count}");
        }

        /// <summary>
        /// Splits at the first dash only: "a-b-c" gives ("a", "b-c"), "abc" gives ("abc", "") and
        /// "-b" gives an empty model. Callers check for null or empty keys before calling this.
        /// </summary>
        private static (string model, string zl) SplitModelKey(string modelKey)
        {
            var idx = modelKey.IndexOf('-');
            if (idx < 0) return (modelKey, string.Empty);
            return (modelKey.Substring(0, idx), modelKey.Substring(idx + 1));
        }
    }
}
