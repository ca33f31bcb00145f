/*
 * Loads skill display text (name, description, flavor) and catalog metadata from JSON on first
 * use, and answers lookups by skill id or by name. EnsureLoaded builds three maps under a lock
 * with a double null check on _byId. It assigns _byId after the name and meta maps. Rows with a
 * positive skill_id from each file's "skills" array fill the maps, and later rows overwrite
 * earlier ones. ResolveDupNames then lets a SkillIds constant of the same name choose the id for
 * names that carry several. LoadFromInMemory swaps in maps built from one JSON string, and
 * ResetCache drops them so the next query rereads disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Data;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill
{
    /// <summary>
    /// Immutable text triple. TryGet hands out default(SkillCatalogText) on a miss, and its fields
    /// are null then.
    /// </summary>
    public readonly struct SkillCatalogText
    {
        public readonly string Name;
        public readonly string Desc;
        public readonly string Flavor;

        public SkillCatalogText(string name, string desc, string flavor)
        {
            Name = name;
            Desc = desc;
            Flavor = flavor;
        }
    }

    public static class SkillCatalogTextRegistry
    {
        private static readonly object _lock = new object();
        /// <summary>
        /// Skipped during the directory scan. The same file name appears in the path EnsureLoaded
        /// resolves to locate the catalog directory.
        /// </summary>
        private const string FamiliesFile = "同族技能.json";

        /// <summary>
        /// A non-null _byId marks the cache as loaded, and both EnsureLoaded checks test only this
        /// field.
        /// </summary>
        private static Dictionary<int, SkillCatalogText>? _byId;
        private static Dictionary<string, int>? _idByName;
        private static Dictionary<string, (string Src, string Cast)>? _metaByName;
        private static Dictionary<string, int>? _constIds;

        /// <summary>
        /// Maps each public const int field of SkillIds by its field name to its value, built by
        /// reflection on first call and then reused. ResetCache does not clear it, since it
        /// reflects compiled constants.
        /// </summary>
        private static Dictionary<string, int> ConstIds()
        {
            if (_constIds != null) return _constIds;
            var d = new Dictionary<string, int>();
            foreach (var f in typeof(SkillIds).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                if (f.IsLiteral && f.FieldType == typeof(int))
                    d[f.Name] = (int)f.GetRawConstantValue()!;
            _constIds = d;
            return d;
        }

        /// <summary>
        /// For each name with more than one candidate id, a SkillIds constant of exactly that name
        /// wins if its value is among the candidates. Otherwise nameMap keeps the last-loaded id.
        /// Example: name X with ids [101, 205] and constant X = 101 maps to 101, although 205
        /// loaded later. Only the name-to-id map changes here; the meta map still holds the last
        /// row's source and cast types.
        /// </summary>
        private static void ResolveDupNames(Dictionary<string, List<int>> candidates, Dictionary<string, int> nameMap)
        {
            int dupTotal = 0, dupConstHit = 0;
            foreach (var kv in candidates)
            {
                if (kv.Value.Count <= 1) continue;
                dupTotal++;
                if (ConstIds().TryGetValue(kv.Key, out var cid) && kv.Value.Contains(cid))
                {
                    nameMap[kv.Key] = cid;
                    dupConstHit++;
                    Lordemex.SharedLogic.BattleProcess.Diagnostics.BattleLog.Debug($"[SkillCatalogTextRegistry] 同名 '{kv.Key}' → 常量 {cid}");
                }
                else
                    Lordemex.SharedLogic.BattleProcess.Diagnostics.BattleLog.Debug($"[SkillCatalogTextRegistry] 跨来源同名 '{kv.Key}' ids=[{string.Join(",", kv.Value)}] · 沿既定后载规则 {nameMap[kv.Key]}");
            }
            // Logs totals at Info level: duplicate names, names settled by a constant, and names
            // left to last-loaded order.
            Lordemex.SharedLogic.BattleProcess.Diagnostics.BattleLog.Info($"[SkillCatalogTextRegistry] 同名汇总={dupTotal} 常量裁决={dupConstHit} 后载规则={dupTotal - dupConstHit}");
        }

        private static void EnsureLoaded()
        {
            // Fast path without the lock once loading has finished.
            if (_byId != null) return;
            lock (_lock)
            {
                // Checked again inside the lock, because another thread may have finished loading
                // while this one waited.
                if (_byId != null) return;
                var byId = new Dictionary<int, SkillCatalogText>();
                var nameMap = new Dictionary<string, int>();
                var metaMap = new Dictionary<string, (string, string)>();
                var nameCandidates = new Dictionary<string, List<int>>();
                try
                {
                    // The resolved path serves only to find the catalog directory. The file it
                    // names is skipped below.
                    var resolved = DataFileResolver.Resolve("data/json/skill_catalog/同族技能.json");
                    var dir = Path.GetDirectoryName(resolved)!;
                    // If the directory is missing, the error is logged and the empty maps are
                    // still assigned. Nothing retries until ResetCache is called.
                    if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                    {
                        var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
                        // Later files overwrite earlier ones, so which row wins by id or name
                        // follows the order Directory.GetFiles returns.
                        foreach (var file in Directory.GetFiles(dir, "*.json"))
                        {
                            if (string.Equals(Path.GetFileName(file), FamiliesFile, StringComparison.OrdinalIgnoreCase))
                                continue;
                            // A file that fails to parse is logged and skipped. Rows it already
                            // added before the failure stay in the maps.
                            try
                            {
                                using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
                                // Files without a "skills" array are skipped silently.
                                if (!doc.RootElement.TryGetProperty("skills", out var skills) || skills.ValueKind != JsonValueKind.Array)
                                    continue;
                                foreach (var el in skills.EnumerateArray())
                                {
                                    // Case-insensitive options let JSON keys bind to Row's
                                    // snake_case properties whatever their casing.
                                    var row = JsonSerializer.Deserialize<Row>(el.GetRawText(), opts);
                                    // Rows with skill_id of zero or below are dropped entirely,
                                    // text included.
                                    if (row != null && row.skill_id > 0)
                                    {
                                        // A repeated skill_id replaces the earlier text. A null
                                        // desc or flavor is stored as "".
                                        byId[row.skill_id] = new SkillCatalogText(row.name, row.desc ?? "", row.flavor ?? "");
                                        if (!string.IsNullOrEmpty(row.name))
                                        {
                                            // Name lookup and metadata keep the last row seen for
                                            // each name. ResolveDupNames may later override the
                                            // id.
                                            nameMap[row.name] = row.skill_id;
                                            metaMap[row.name] = (row.source_type ?? "", row.cast_type ?? "");
                                            if (!nameCandidates.TryGetValue(row.name, out var lst))
                                                lst = nameCandidates[row.name] = new List<int>();
                                            // Every occurrence is recorded. The same id appearing
                                            // twice under one name therefore also counts as a
                                            // duplicate name.
                                            lst.Add(row.skill_id);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.Error.WriteLine($"[SkillCatalogTextRegistry] 解析失败 {Path.GetFileName(file)}: {ex.Message}");
                            }
                        }
                    }
                    else
                        Console.Error.WriteLine($"[SkillCatalogTextRegistry] skill_catalog 目录不存在 {dir}");
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[SkillCatalogTextRegistry] 加载失败: {ex.Message}");
                }
                // Runs even after a load failure, so the cache is always published and
                // EnsureLoaded does not retry.
                ResolveDupNames(nameCandidates, nameMap);
                _idByName = nameMap;
                _metaByName = metaMap;
                _byId = byId;
            }
        }

        /// <summary>
        /// An empty name returns false without triggering a load.
        /// </summary>
        public static bool TryGetId(string name, out int skillId)
        {
            skillId = 0;
            if (string.IsNullOrEmpty(name)) return false;
            EnsureLoaded();
            return _idByName!.TryGetValue(name, out skillId);
        }

        /// <summary>
        /// Ids of zero or below return false without triggering a load.
        /// </summary>
        public static bool TryGet(int skillId, out SkillCatalogText text)
        {
            if (skillId <= 0) { text = default; return false; }
            EnsureLoaded();
            return _byId!.TryGetValue(skillId, out text);
        }

        /// <summary>
        /// Clears the three maps under the lock so the next lookup reloads from disk. Data
        /// installed by LoadFromInMemory is lost as well. _constIds is kept.
        /// </summary>
        public static void ResetCache()
        {
            lock (_lock)
            {
                _byId = null;
                _idByName = null;
                _metaByName = null;
            }
            Diagnostics.BattleLog.Debug("[SkillCatalogTextRegistry] ResetCache · 缓存清 · 下次查重读 skill_catalog");
        }

        /// <summary>
        /// Both outputs are "" whenever the method returns false.
        /// </summary>
        public static bool TryGetCatalogMeta(string name, out string sourceType, out string castType)
        {
            sourceType = "";
            castType = "";
            if (string.IsNullOrEmpty(name)) return false;
            EnsureLoaded();
            if (_metaByName != null && _metaByName.TryGetValue(name, out var meta))
            {
                sourceType = meta.Src;
                castType = meta.Cast;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the cache without reading disk and without merging. A missing "skills" array
        /// installs empty maps, and a JSON parse error propagates to the caller with the old maps
        /// left in place.
        /// </summary>
        public static void LoadFromInMemory(string catalogJson)
        {
            lock (_lock)
            {
                var byId = new Dictionary<int, SkillCatalogText>();
                var nameMap = new Dictionary<string, int>();
                var metaMap = new Dictionary<string, (string, string)>();
                var nameCandidates = new Dictionary<string, List<int>>();
                var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
                using var doc = JsonDocument.Parse(catalogJson, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
                if (doc.RootElement.TryGetProperty("skills", out var skills) && skills.ValueKind == JsonValueKind.Array)
                {
                    foreach (var el in skills.EnumerateArray())
                    {
                        var row = JsonSerializer.Deserialize<Row>(el.GetRawText(), opts);
                        if (row != null && row.skill_id > 0)
                        {
                            byId[row.skill_id] = new SkillCatalogText(row.name, row.desc ?? "", row.flavor ?? "");
                            if (!string.IsNullOrEmpty(row.name))
                            {
                                nameMap[row.name] = row.skill_id;
                                metaMap[row.name] = (row.source_type ?? "", row.cast_type ?? "");
                                if (!nameCandidates.TryGetValue(row.name, out var lst))
                                    lst = nameCandidates[row.name] = new List<int>();
                                lst.Add(row.skill_id);
                            }
                        }
                    }
                }
                ResolveDupNames(nameCandidates, nameMap);
                _byId = byId;
                _idByName = nameMap;
                _metaByName = metaMap;
            }
        }

        /// <summary>
        /// Lower-case snake_case property names match the catalog keys directly.
        /// </summary>
        private sealed class Row
        {
            public int skill_id { get; set; }

            public string name { get; set; } = "";

            public string desc { get; set; } = "";

            public string flavor { get; set; } = "";

            public string source_type { get; set; } = "";

            public string cast_type { get; set; } = "";
        }
    }
}
