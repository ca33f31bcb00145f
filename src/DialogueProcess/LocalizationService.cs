using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.ConfigRelease;

namespace Lordemex.SharedLogic.DialogueProcess;

/// <summary>
/// 本地化读取服务（按 key/locale 查文案）。
/// <para>
/// 数据自 <c>data/json/strings/&lt;locale&gt;/*.json</c> 按 locale 惰性加载；另可注入行内文案（按 ownerKey 登记，优先于文件表）。
/// 加载失败/缺 key 均返 key 本身（文案缺失不空白卡死）。
/// </para>
/// <para>
/// 当前默认 locale 为 zh-CN，查询入口预留 locale 参数。
/// </para>
/// </summary>
public sealed class LocalizationService
{
    /// <summary>默认 locale。</summary>
    public const string DefaultLocale = "zh-CN";

    private static LocalizationService? _instance;
    public static LocalizationService Instance => _instance ??= new LocalizationService();

    /// <summary>
    /// File tables per locale. GetTable fills each one once, and it is not reloaded afterwards
    /// except through SetForTest.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, string>> _byLocale = new();
    private readonly object _lock = new();

    private const string StringsRelDir = "data/json/strings"; // 相对路径兜底（<locale>/*.json）

    /// <summary>
    /// 取文案。<paramref name="textKey"/> 为 null 或空 → 返空串；缺失 → 返 textKey 本身。
    /// 先查行内文案，再查文件表。<paramref name="locale"/> 默认 zh-CN。
    /// </summary>
    public string Resolve(string? textKey, string locale = DefaultLocale)
    {
        if (string.IsNullOrEmpty(textKey)) return string.Empty;
        Dictionary<string, string> table;
        // Inline lookup happens under the lock, and the file table is fetched after the lock is
        // released. For example, key 'q1' registered inline as 'Go' returns 'Go' even if the file
        // table also defines 'q1'.
        lock (_lock) { if (_inlineByLocale.TryGetValue(locale, out var inl) && inl.TryGetValue(textKey, out var iv)) return iv; }
        table = GetTable(locale);
        // A key missing from both sources comes back unchanged. For example, Resolve("npc.hello")
        // returns "npc.hello".
        return table.TryGetValue(textKey, out var v) ? v : textKey; // 缺失 key → 返 key 本身
    }

    /// <summary>
    /// 清除行内文案（如会话/演出结束时调用）。
    /// </summary>
    /// <param name="locale">null=全 locale 清；非 null=仅该 locale 清。</param>
    public void ClearInlineStrings(string? locale = null)
    {
        lock (_lock)
        {
            // Clearing drops both the text table and the owner index for the locale, so a key
            // freed here can later be registered by a different owner without conflict.
            if (string.IsNullOrEmpty(locale)) { _inlineByLocale.Clear(); _inlineOwnerIndex.Clear(); }
            else { _inlineByLocale.Remove(locale); _inlineOwnerIndex.Remove(locale); }
        }
    }

    /// <summary>
    /// 注入行内文案（按 locale 分桶，直接写入当前生效表）。
    ///  1. 在 _lock 内写入，与 Resolve 互斥；
    ///  2. 不同 ownerKey 复用同 textKey 抛 InvalidOperationException；同 ownerKey 重复注册则覆盖。
    /// ownerKey 为空白时记为 "anonymous"；strings 为 null/空时不做任何事。
    /// </summary>
    public void RegisterInlineStrings(string ownerKey, IReadOnlyDictionary<string, string> strings,
        string locale = DefaultLocale)
    {
        if (strings == null || strings.Count == 0) return;
        if (string.IsNullOrWhiteSpace(ownerKey)) ownerKey = "anonymous";
        lock (_lock)
        {
            if (!_inlineByLocale.TryGetValue(locale, out var inlineTable))
            {
                inlineTable = new Dictionary<string, string>(StringComparer.Ordinal);
                _inlineByLocale[locale] = inlineTable;
            }
            if (!_inlineOwnerIndex.TryGetValue(locale, out var ownerIndex))
            {
                ownerIndex = new Dictionary<string, (string OwnerKey, string Text)>(StringComparer.Ordinal);
                _inlineOwnerIndex[locale] = ownerIndex;
            }
            // RegisterInto writes key by key, so if a conflict throws midway, the keys before the
            // conflicting one stay registered.
            RegisterInto(inlineTable, ownerIndex, ownerKey, strings);
        }
    }

    /// <summary>
    /// 用暂存区整体替换当前行内文案（在锁内清空后装入暂存区各 locale 表）。
    /// </summary>
    public void ReplaceInlineStrings(InlineStringStaging staging)
    {
        if (staging == null) throw new ArgumentNullException(nameof(staging));
        lock (_lock)
        {
            _inlineByLocale.Clear();
            // The staging's per-locale dictionaries become the live tables themselves; nothing is
            // copied.
            foreach (var kv in staging.ByLocale) _inlineByLocale[kv.Key] = kv.Value;
            _inlineOwnerIndex.Clear();
            foreach (var kv in staging.OwnerIndex) _inlineOwnerIndex[kv.Key] = kv.Value;
        }
    }
        
    private static void RegisterInto(Dictionary<string, string> inlineTable,
        Dictionary<string, (string OwnerKey, string Text)> ownerIndex, string ownerKey,
        IReadOnlyDictionary<string, string> strings)
    {
        foreach (var kv in strings)
        {
            // Blank keys are skipped without being registered.
            if (string.IsNullOrWhiteSpace(kv.Key)) continue;
            // Ownership is tracked per locale, so the same key under different owners conflicts
            // only within one locale. The same owner registering a key again overwrites its text.
            if (ownerIndex.TryGetValue(kv.Key, out var existing)
                && !string.Equals(existing.OwnerKey, ownerKey, StringComparison.Ordinal))
            {
                throw new InvalidOperationException(
                    $"[LocalizationService] 任务内聚文案键冲突 key='{kv.Key}'：已被 '{existing.OwnerKey}' 注册，禁止被 '{ownerKey}' 重复声明。");
            }
            // Null text is stored as an empty string. The owner entry keeps a copy of the text,
            // but Resolve reads only inlineTable.
            ownerIndex[kv.Key] = (ownerKey, kv.Value ?? string.Empty);
            inlineTable[kv.Key] = kv.Value ?? string.Empty;
        }
    }

    private Dictionary<string, string> GetTable(string locale)
    {
        // The first TryGetValue runs outside the lock as a fast path, and the second check inside
        // the lock keeps two threads from loading the same locale twice.
        if (_byLocale.TryGetValue(locale, out var t)) return t;
        lock (_lock) { if (_byLocale.TryGetValue(locale, out t)) return t; t = Load(locale); _byLocale[locale] = t; return t; }
    }

    private static Dictionary<string, string> Load(string locale)
    {
        var table = new Dictionary<string, string>();
        var dir = ResolveLocaleDir(locale);
        // A missing directory gives an empty table that is still cached, so later lookups for that
        // locale return keys as-is without trying the disk again.
        if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
        { BattleLog.Warn($"[LocalizationService] strings 目录 0 命中 locale={locale} dir={dir} · 返空(缺 key 返 key 本身)"); return table; }
        foreach (var f in Directory.EnumerateFiles(dir, "*.json"))
        {
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(f));
                // Only a top-level object property named strings is read. When several files
                // define the same key, the file enumerated last wins.
                if (doc.RootElement.TryGetProperty("strings", out var s) && s.ValueKind == JsonValueKind.Object)
                    foreach (var p in s.EnumerateObject()) table[p.Name] = p.Value.GetString() ?? string.Empty;
            }
            catch (Exception e) { BattleLog.Warn($"[LocalizationService] 解析失败 file={f} · 跳", e); }
        }
        BattleLog.Info($"[LocalizationService] 加载 locale={locale} · {table.Count} 条 · dir={dir}");
        return table;
    }

    // 先经 DataPathResolver 找 strings/<locale>，不命中退回相对路径 data/json/strings/<locale>。
    private static string ResolveLocaleDir(string locale)
    {
        var rel = Path.Combine(StringsRelDir, locale);
        return DataPathResolver.ResolveExistingDataDirectory($"strings/{locale}") ?? rel;
    }

    /// <summary>测试注入(直接写入某 locale 的文件表;不读盘)。</summary>
    public void SetForTest(string locale, Dictionary<string, string> table)
    { lock (_lock) { _byLocale[locale] = table; } }

    private readonly Dictionary<string, Dictionary<string, string>> _inlineByLocale = new();
    private readonly Dictionary<string, Dictionary<string, (string OwnerKey, string Text)>> _inlineOwnerIndex = new();

    /// <summary>
    /// 行内文案暂存区：按 locale 分桶登记，之后经 <see cref="ReplaceInlineStrings"/> 整体替换生效表。
    /// 冲突规则同 <see cref="RegisterInlineStrings"/>。
    /// </summary>
    public sealed class InlineStringStaging
    {
        /// <summary>
        /// Same shape as the service's inline tables, so ReplaceInlineStrings can install them
        /// directly.
        /// </summary>
        internal readonly Dictionary<string, Dictionary<string, string>> ByLocale = new();
        internal readonly Dictionary<string, Dictionary<string, (string OwnerKey, string Text)>> OwnerIndex = new();
        public void Register(string ownerKey, IReadOnlyDictionary<string, string> strings, string locale = DefaultLocale)
        {
            if (strings == null || strings.Count == 0) return;
            if (string.IsNullOrWhiteSpace(ownerKey)) ownerKey = "anonymous";
            if (!ByLocale.TryGetValue(locale, out var t)) { t = new Dictionary<string, string>(StringComparer.Ordinal); ByLocale[locale] = t; }
            if (!OwnerIndex.TryGetValue(locale, out var idx)) { idx = new Dictionary<string, (string OwnerKey, string Text)>(StringComparer.Ordinal); OwnerIndex[locale] = idx; }
            // Conflicts are checked only against this staging's own entries, not against the live
            // tables.
            RegisterInto(t, idx, ownerKey, strings);
        }
    }
}
