/*
 * Loads NPC dialogue definitions from JSON files once and serves them by npc_key as a read-only
 * table. Get keeps a process-wide cached catalog that is built under a lock on first use. Load
 * reads every *.json in a directory and skips files that fail to parse, lack npc_key, or repeat a
 * key already loaded. FromDefs and the test hooks build or swap the cached catalog without
 * touching disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.ConfigRelease;

namespace Lordemex.SharedLogic.DialogueProcess.Data;

/// <summary>
/// NPC 对话目录(首次使用时把 data/json/dialogues/*.json 全量加载为内存表 · 只读)。
/// <para>
/// - 数据文件放 <c>data/json/dialogues/*.json</c>(schema=DialogueDefinition)<br/>
/// - 按 npc_key 索引;空/缺 npc_key 的文件跳过,重复 npc_key 保留先加载者<br/>
/// 只加载一次(改 json 需重启生效);解析失败的文件跳过,不崩。
/// </para>
/// </summary>
public sealed class DialogueCatalog
{
    /// <summary>
    /// Keyed by NpcKey with the default string comparer, so lookups are ordinal and case-sensitive.
    /// </summary>
    private readonly Dictionary<string, DialogueDefinition> _byKey;
    private static DialogueCatalog? _cached;
    private static readonly object _lock = new();

    private const string DialoguesRelDir = "data/json/dialogues"; // 相对路径兜底

    private DialogueCatalog(Dictionary<string, DialogueDefinition> byKey) => _byKey = byKey;

    /// <summary>全局目录（惰性加载一次）。目录缺失时退为空表（不崩 · DialogueService 对空表返 null 走兜底）。</summary>
    public static DialogueCatalog Get()
    {
        // Double-checked locking: the unlocked read is the fast path, and the second check inside
        // the lock stops two threads from both loading.
        if (_cached != null) return _cached;
        lock (_lock)
        {
            if (_cached != null) return _cached;
            _cached = Load(ResolveDir());
            return _cached;
        }
    }

    /// <summary>从指定目录加载（测试可注入临时目录）。</summary>
    public static DialogueCatalog Load(string dir)
    {
        var byKey = new Dictionary<string, DialogueDefinition>();
        if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
        { BattleLog.Warn($"[DialogueCatalog] 对话目录 0 命中 dir={dir} · 返空表"); return new DialogueCatalog(byKey); }

        // Enumeration order decides which file wins a duplicate npc_key, because the first one
        // added is kept. That order comes from the file system, not from sorted file names.
        foreach (var f in Directory.EnumerateFiles(dir, "*.json"))
        {
            try
            {
                // Any exception from reading or deserializing one file is caught below and logged,
                // so one bad file leaves the rest loaded.
                var def = JsonSerializer.Deserialize<DialogueDefinition>(File.ReadAllText(f));
                if (def == null || string.IsNullOrEmpty(def.NpcKey))
                { BattleLog.Warn($"[DialogueCatalog] 空/缺 npc_key file={f} · 跳"); continue; }
                if (byKey.ContainsKey(def.NpcKey))
                { BattleLog.Warn($"[DialogueCatalog] npc_key 重复={def.NpcKey} · 跳后者"); continue; }
                byKey[def.NpcKey] = def;
            }
            catch (Exception e) { BattleLog.Warn($"[DialogueCatalog] 解析失败 file={f} · 跳", e); }
        }
        BattleLog.Info($"[DialogueCatalog] 加载完成 · {byKey.Count} 个对话 · dir={dir}");
        return new DialogueCatalog(byKey);
    }

    /// <summary>按 NPC 标识取对话定义；未知 key 返 null。</summary>
    public DialogueDefinition? TryGet(string npcKey)
        => _byKey.TryGetValue(npcKey, out var d) ? d : null;

    /// <summary>全部已加载对话(只读)。</summary>
    public System.Collections.Generic.IReadOnlyDictionary<string, DialogueDefinition> AllDialogues => _byKey;

    /// <summary>已加载对话数(调试)。</summary>
    public int Count => _byKey.Count;

    /// <summary>从已构建的定义集合建目录(不读盘;同 npc_key 后者覆盖前者)。</summary>
    public static DialogueCatalog FromDefs(IEnumerable<DialogueDefinition> defs)
    {
        var byKey = new Dictionary<string, DialogueDefinition>();
        // Unlike Load, a later def with the same NpcKey overwrites an earlier one here.
        foreach (var d in defs) byKey[d.NpcKey] = d;
        return new DialogueCatalog(byKey);
    }

    /// <summary>测试：注入目录（不读盘 · 直接构 defs）。</summary>
    public static void SetForTest(IEnumerable<DialogueDefinition> defs)
    { lock (_lock) { _cached = FromDefs(defs); } }

    /// <summary>测试：清空缓存 → 下次 Get 重新加载。</summary>
    public static void ResetForTest() { lock (_lock) { _cached = null; } }

    // 先经 DataPathResolver 找 dialogues 目录,不命中退回相对路径
    private static string ResolveDir() => DataPathResolver.ResolveExistingDataDirectory("dialogues") ?? DialoguesRelDir;
}
