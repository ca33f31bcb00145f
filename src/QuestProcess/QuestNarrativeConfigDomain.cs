/*
 * Holds narrative config entries in two tables keyed by id: main-story entries under
 * chapter./finale. and meridian-trial entries under meridian.. A hot reload parses the draft array
 * into staged lists, validates every entry, and only then writes the staged entries into the
 * tables and advances the version, all under one lock. Readers get copies taken under the same
 * lock, so they never see a half-applied batch.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// 主线叙事与影神图经脉试炼配置域：热更草稿为条目数组，每条以 id 标识；
/// 前缀 chapter./finale. 进入主线表，meridian. 进入经脉试炼表，同 id 覆盖。
/// 任一条目不合法时整批拒绝，已有内容不变。
/// </summary>
public sealed class QuestNarrativeConfigDomain
{
    public const string DomainKeyConst = "quest_narrative";

    /// <summary>
    /// Guards both tables, _revision and CurrentVersion together.
    /// </summary>
    private readonly object _sync = new();
    private readonly Dictionary<string, JsonElement> _mainStory = new(StringComparer.Ordinal);
    private readonly Dictionary<string, JsonElement> _meridians = new(StringComparer.Ordinal);
    /// <summary>
    /// Counts successful reloads only; failures leave it and CurrentVersion untouched.
    /// </summary>
    private int _revision;

    /// <summary>
    /// "v0" means no reload has succeeded yet; after the first success it becomes "v1", then "v2",
    /// and so on.
    /// </summary>
    public string CurrentVersion { get; private set; } = "v0";

    /// <summary>
    /// Returns a new dictionary copied under the lock, so later reloads do not change a snapshot a
    /// caller already holds.
    /// </summary>
    public IReadOnlyDictionary<string, JsonElement> MainStory { get { lock (_sync) return new Dictionary<string, JsonElement>(_mainStory); } }

    public IReadOnlyDictionary<string, JsonElement> Meridians { get { lock (_sync) return new Dictionary<string, JsonElement>(_meridians); } }

    /// <summary>
    /// Work is done synchronously inside the lock, and the result is wrapped in a completed
    /// ValueTask.
    /// </summary>
    public ValueTask<ConfigHotReloadResult> ApplyHotReloadAsync(string draftJson, string operatorName, CancellationToken ct = default)
    {
        lock (_sync)
        {
            string before = CurrentVersion;
            // Entries are staged first, so a failure at any index leaves the live tables exactly
            // as they were.
            var main = new List<(string Id, JsonElement Entry)>();
            var meridians = new List<(string Id, JsonElement Entry)>();
            string? error = null;
            try
            {
                // A blank draft is parsed as JSON null, which then fails the array check below
                // instead of throwing.
                using var doc = JsonDocument.Parse(string.IsNullOrWhiteSpace(draftJson) ? "null" : draftJson);
                if (doc.RootElement.ValueKind != JsonValueKind.Array)
                {
                    error = "叙事配置草稿必须是条目数组。";
                }
                else
                {
                    // Because a break happens before the increment, i is the zero-based index of
                    // the entry that failed.
                    int i = 0;
                    foreach (var entry in doc.RootElement.EnumerateArray())
                    {
                        // The id counts only if the entry is an object with a string "id"; it is
                        // trimmed, so "  chapter.1 " is stored as "chapter.1".
                        string? id = entry.ValueKind == JsonValueKind.Object && entry.TryGetProperty("id", out var idEl) && idEl.ValueKind == JsonValueKind.String
                            ? idEl.GetString()?.Trim()
                            : null;
                        if (string.IsNullOrEmpty(id)) { error = $"第 {i} 条缺少 id。"; break; }
                        // The prefix check is ordinal and case-sensitive, so "Chapter.1" is
                        // rejected. Clone is needed because the JsonDocument is disposed at the
                        // end of the using scope and the stored elements must outlive it.
                        if (id.StartsWith("chapter.", StringComparison.Ordinal) || id.StartsWith("finale.", StringComparison.Ordinal))
                            main.Add((id, entry.Clone()));
                        else if (id.StartsWith("meridian.", StringComparison.Ordinal))
                            meridians.Add((id, entry.Clone()));
                        else { error = $"条目 '{id}' 的前缀不属于 chapter./finale./meridian.。"; break; }
                        i++;
                    }
                }
            }
            catch (JsonException ex)
            {
                error = "叙事配置草稿 JSON 解析失败：" + ex.Message;
            }

            // On failure, the before and after versions in the result are equal.
            if (error != null)
                return ValueTask.FromResult(new ConfigHotReloadResult(false, DomainKeyConst, before, CurrentVersion, operatorName, DateTimeOffset.UtcNow, error));

            // Entries are upserted: a duplicate id later in the batch wins, and ids missing from
            // the batch stay as they were. An empty array "[]" therefore succeeds and bumps the
            // version without changing any entry.
            foreach (var (id, entry) in main) _mainStory[id] = entry;
            foreach (var (id, entry) in meridians) _meridians[id] = entry;
            CurrentVersion = "v" + (++_revision);
            return ValueTask.FromResult(new ConfigHotReloadResult(true, DomainKeyConst, before, CurrentVersion, operatorName, DateTimeOffset.UtcNow));
        }
    }
}
