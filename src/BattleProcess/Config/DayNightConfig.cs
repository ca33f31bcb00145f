using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.BattleProcess.Entities;

namespace Lordemex.SharedLogic.BattleProcess.Config
{
    /// <summary>昼夜修正 JSON 配置 3 层 schema · spec docs/superpowers/specs/2026-05-05-debuff-day-night-modifier-spec.md §3.1</summary>
    public class DayNightConfig
    {
        /// <summary>
        /// Field names are the JSON keys and must match the config file exactly, including the
        /// Chinese keys.
        /// </summary>
        [JsonPropertyName("_schema_version")]
        public string SchemaVersion { get; set; } = "1.0";

        [JsonPropertyName("白天")]
        public DayNightPhaseConfig Day { get; set; } = new DayNightPhaseConfig();

        [JsonPropertyName("晚上")]
        public DayNightPhaseConfig Night { get; set; } = new DayNightPhaseConfig();

        [JsonPropertyName("时辰范围")]
        public ShichenRangeConfig ShichenRange { get; set; } = new ShichenRangeConfig();
    }

    /// <summary>时辰范围 · §10.1 bug fix：MuMu 12:00 局被误判晚上卡 Bug 修复</summary>
    public class ShichenRangeConfig
    {
        /// <summary>时辰秒数 · 沿 server/scripts/systems/huodong/datemark.lua 行 255 显式注释：1 小时 = 8 分钟(480 秒)现实 = 1 时辰</summary>
        [JsonPropertyName("时辰秒数")]
        public int ShichenSeconds { get; set; } = 480;

        [JsonPropertyName("白昼起始idx")]
        public int DayStartIdx { get; set; } = 3;

        [JsonPropertyName("白昼结束idx")]
        public int DayEndIdx { get; set; } = 9;

        /// <summary>
        /// Twelve shichen per cycle; with 480s each, a full cycle is 5760s.
        /// </summary>
        [JsonIgnore]
        public int CycleSeconds => ShichenSeconds * 12;
    }

    public class DayNightPhaseConfig
    {
        [JsonPropertyName("default")]
        public double Default { get; set; } = 0;

        [JsonPropertyName("门派覆盖")]
        public Dictionary<string, double> SectOverride { get; set; } = new Dictionary<string, double>();

        /// <summary>状态豁免 · 持该状态或技能者 · modifier=0（昼解冰 · 晚上魉附）</summary>
        [JsonPropertyName("状态豁免")]
        public Dictionary<string, double> StatusExempt { get; set; } = new Dictionary<string, double>();
    }

    /// <summary>DayNightConfigLoader · spec §3.2 单例缓存 · 沿 server/data/json/global/day_night_modifier.json</summary>
    public static class DayNightConfigLoader
    {
        private static readonly object _lock = new object();
        private static DayNightConfig _cached;

        /// <summary>沿相对路径加载 · server/data/json/global/day_night_modifier.json</summary>
        private const string DefaultJsonPath = "server/data/json/global/day_night_modifier.json";

        /// <summary>单例 Get · 首调加载 · 后续复用缓存</summary>
        public static DayNightConfig Get()
        {
            if (_cached != null) return _cached;
            lock (_lock)
            {
                if (_cached != null) return _cached;
                // The load never throws, so a missing or bad file caches an empty config
                // permanently until ResetForTest is called.
                _cached = Load(DefaultJsonPath);
                return _cached;
            }
        }

        /// <summary>显式加载 · path 解析失败返回默认空 config（不抛异常 · 沿 Furina LoadConfig 容错风格）</summary>
        public static DayNightConfig Load(string jsonPath)
        {
            // The relative path resolves against the working directory, so the file is found only
            // if the process starts at the directory above server/.
            if (!File.Exists(jsonPath))
            {
                BattleDiag.V($"[DayNightConfigLoader] JSON 0 命中 path={jsonPath} · 返默 config(0 modifier)");
                return new DayNightConfig();
            }
            try
            {
                var text = File.ReadAllText(jsonPath);
                var config = JsonSerializer.Deserialize<DayNightConfig>(text);
                return config ?? new DayNightConfig();
            }
            catch (Exception ex)
            {
                BattleLog.Warn($"[DayNightConfigLoader] JSON 解析失败 path={jsonPath} · 返默 config", ex);
                return new DayNightConfig();
            }
        }

        /// <summary>单测专用 · 强注入 config 绕过加载（生产禁用 · 沿 BattleUnitConfigServerRegistry EnsureLoaded guard 风格）</summary>
        public static void SetForTest(DayNightConfig config)
        {
            lock (_lock) { _cached = config; }
        }

        /// <summary>单测专用 · 重置缓存（每 case 调用 · 沿 ActionBarPredictorBridge Reset 风格）</summary>
        public static void ResetForTest()
        {
            lock (_lock) { _cached = null; }
        }

        // ============================================================
        // §10.1 bug fix · 时辰 idx 统一计算（取代本地化 BattleServer.GetCurrentShichenIdx）
        // ============================================================

        /// <summary>
        /// 计算当前时辰 idx · 沿 spec §10.1 bug fix · 取代硬编码 enPacked~=0 判夜
        ///
        /// 算法：
        /// 1. now_sec = nowMs / 1000
        /// 2. cycle_pos = ((now_sec % cycleSec) + cycleSec) % cycleSec  → 0~cycleSec-1
        /// 3. idx = floor(cycle_pos / shichenSec)  → 0~11
        /// </summary>
        public static int ComputeShichenIdx(long nowMs, ShichenRangeConfig range)
        {
            // A non-positive ShichenSeconds would divide by zero, so idx 0 is returned in that
            // case.
            if (range == null || range.ShichenSeconds <= 0) return 0;
            long now_sec = nowMs / 1000;
            // The double modulo keeps the position non-negative for times before the epoch; -1s
            // gives 5759, which is idx 11.
            long cyclePos = ((now_sec % range.CycleSeconds) + range.CycleSeconds) % range.CycleSeconds;
            return (int)(cyclePos / range.ShichenSeconds);
        }

        /// <summary>
        /// 计算当前 isNight bool · spec §10.1 SOLE BOOL LINE 1:1 改造（取代硬编码 `(room.EnPacked or 0) ~= 0`）
        ///
        /// 复杂度：O(1) · 时钟 + 2 数值比较
        /// </summary>
        public static bool ComputeIsNight(long nowMs, ShichenRangeConfig range)
        {
            if (range == null) return false;
            int idx = ComputeShichenIdx(nowMs, range);
            // DayStartIdx and DayEndIdx are both inclusive day bounds; with 3..9, idx 0-2 and
            // 10-11 count as night.
            return idx < range.DayStartIdx || idx > range.DayEndIdx;
        }

        /// <summary>生产接口 · spec §3.2 后置条件 · 沿 caster.Sect + caster.Statuses + caster.Skills + room.IsNight 4 参数（room 改为可空 · null/addressory 路径返 0）</summary>
        public static double Resolve(BattleUnit caster, BattleRoom room)
        {
            if (caster == null || room == null) return 0;
            var config = Get();
            var phaseConfig = room.IsNight ? config.Night : config.Day;

            // 1. 状态豁免最优先（昼解冰 · 晚上魉附）
            foreach (var kv in phaseConfig.StatusExempt)
            {
                // Exemptions follow dictionary enumeration order, and the first match wins; a key
                // matches either a status name or a skill.
                var hasStatus = caster.Statuses.Any(s => s.Name == kv.Key) || caster.HasSkill(kv.Key);
                if (hasStatus) return kv.Value;
            }
            // 2. 门派覆盖次之（鬼使 -30% · 万针 +15%）
            if (!string.IsNullOrEmpty(caster.Sect) && phaseConfig.SectOverride.TryGetValue(caster.Sect, out var sectMod))
                return sectMod;
            // 3. 默认阶段 modifier
            return phaseConfig.Default;
        }
    }
}
