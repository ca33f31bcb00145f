/*
 * Loads battle-type definitions from the JSON files in one directory into a static registry keyed
 * by string id. Each *.json file is deserialized into BattleTypeJson, whose nested sections stay
 * raw JsonElement values. Null results and blank ids are skipped, the rest are registered, and a
 * malformed file is logged without stopping the loop. LoaderGuard keeps a count per directory, so
 * a repeat call for the same directory returns that count without reading files again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Data;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Types
{
    public class BattleTypeJson
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Keeps its default only when the JSON has no schema_version key.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("schema_version")]
        public string SchemaVersion { get; set; } = "2.0.10";

        [System.Text.Json.Serialization.JsonPropertyName("lua_origin")]
        public Dictionary<string, object> LuaOrigin { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("战斗类型ID")]
        public int BattleTypeId { get; set; }

        /// <summary>
        /// Read from the enum member name as a string; an unknown name makes deserialization throw
        /// JsonException, which the loader catches and logs.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("类型")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public BattleCategoryType Type { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("允许捕捉")]
        public bool AllowCapture { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("禁止逃跑")]
        public bool ForbidEscape { get; set; }

        /// <summary>
        /// Raw JSON left for later interpretation; null when the key is absent.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("敌方阵容")]
        public System.Text.Json.JsonElement? EnemyComposition { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("动态规则")]
        public List<System.Text.Json.JsonElement> DynamicRules { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("特殊规则")]
        public List<System.Text.Json.JsonElement> SpecialRules { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("胜利结算")]
        public System.Text.Json.JsonElement? VictorySettlement { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("失败处理")]
        public System.Text.Json.JsonElement? FailureHandling { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("UI")]
        public System.Text.Json.JsonElement? UI { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("missing")]
        public bool Missing { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("use_helper")]
        public string UseHelper { get; set; }
    }

    public static class BattleTypeJsonRegistry
    {
        /// <summary>
        /// Static, so every caller in the process shares one dictionary; no locking is done around
        /// it.
        /// </summary>
        private static readonly Dictionary<string, BattleTypeJson> _battleTypes
            = new Dictionary<string, BattleTypeJson>();

        public static void Register(BattleTypeJson battleType)
        {
            if (battleType == null || string.IsNullOrEmpty(battleType.Id)) return;
            // Registering an existing id replaces the earlier entry, so the last file loaded with
            // that id wins.
            _battleTypes[battleType.Id] = battleType;
        }

        public static BattleTypeJson Get(string typeId)
        {
            if (string.IsNullOrEmpty(typeId)) return null;
            return _battleTypes.TryGetValue(typeId, out var battleType) ? battleType : null;
        }

        public static bool Has(string typeId) => Get(typeId) != null;

        /// <summary>
        /// Linear scan over all entries; if several share a numeric id, it returns whichever the
        /// dictionary yields first.
        /// </summary>
        public static BattleTypeJson GetByBattleTypeId(int battleTypeId)
        {
            foreach (var battleType in _battleTypes.Values)
            {
                if (battleType.BattleTypeId == battleTypeId)
                    return battleType;
            }
            return null;
        }

        public static void Clear() => _battleTypes.Clear();

        public static int Count => _battleTypes.Count;

        /// <summary>
        /// Returns the live value collection, so registering while enumerating it throws
        /// InvalidOperationException.
        /// </summary>
        public static IEnumerable<BattleTypeJson> All() => _battleTypes.Values;
    }
}

namespace Lordemex.SharedLogic.BattleProcess.Types.Data
{
    public static class BattleTypeJsonLoader
    {
        public static int LoadFromDirectory(string battleTypesDir)
        {
            if (string.IsNullOrEmpty(battleTypesDir)) return 0;
            if (!Directory.Exists(battleTypesDir)) return 0;

            // v2.0.9 · 缓存命中 O(1) 跳过整目录 · 幂等预加载不翻倍
            int cached = LoaderGuard.TryGetCachedCount(nameof(BattleTypeJsonLoader), battleTypesDir);
            // Any negative value is treated as not yet loaded for this directory.
            if (cached >= 0) return cached;

            int count = 0;
            // Reads only the top-level directory; subdirectories are not searched.
            foreach (var filePath in Directory.EnumerateFiles(battleTypesDir, "*.json"))
            {
                try
                {
                    string json = File.ReadAllText(filePath);
                    // Uses default options, so keys match the JsonPropertyName strings
                    // case-sensitively.
                    var battleType = JsonSerializer.Deserialize<BattleTypeJson>(json);
                    if (battleType == null) continue;
                    // Files without an id are skipped silently and are not counted.
                    if (string.IsNullOrEmpty(battleType.Id)) continue;

                    BattleTypeJsonRegistry.Register(battleType);
                    // Counts registrations, including ones that overwrite an id loaded earlier, so
                    // the result can exceed BattleTypeJsonRegistry.Count.
                    count++;
                }
                catch (JsonException ex)
                {
                    // Only JSON errors are caught; an I/O failure from ReadAllText escapes the
                    // loop, so MarkLoaded is never reached for this directory.
                    BattleLog.Warn($"[BattleTypeJsonLoader·LOAD-FAIL] file={filePath} · line={ex.LineNumber} col={ex.BytePositionInLine}", ex);
                }
            }

            // v2.0.9 · 标记已加载 本目录
            LoaderGuard.MarkLoaded(nameof(BattleTypeJsonLoader), battleTypesDir, count);
            return count;
        }
    }
}
