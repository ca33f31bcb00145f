/*
 * Holds NPC profiles keyed by trimmed npc_id. A hot reload deserializes the whole draft, rejects
 * it if it is blank, null, unparsable, or contains a null or id-less element, and otherwise
 * upserts each profile and advances the version. A lock covers both the reload and the snapshot
 * getter, so a batch is applied all at once or not at all.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.WorldProcess;

/// <summary>
/// 世界 NPC 三态资料配置域：热更草稿为 TriStateNpcProfile 数组，按 npc_id 覆盖；
/// 缺 npc_id 或 JSON 非法时整批拒绝，已有资料不变。
/// </summary>
public sealed class WorldNpcsConfigDomain
{
    public const string DomainKeyConst = "world_npcs";

    /// <summary>
    /// Drafts may contain comments and trailing commas.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true
    };

    private readonly object _sync = new();
    private readonly Dictionary<string, TriStateNpcProfile> _profiles = new(StringComparer.Ordinal);
    /// <summary>
    /// Incremented only on a successful reload; CurrentVersion is built from it as "v1", "v2", and
    /// so on.
    /// </summary>
    private int _revision;

    public string CurrentVersion { get; private set; } = "v0";

    /// <summary>
    /// Copied under the lock, so a caller's snapshot is not affected by later reloads.
    /// </summary>
    public IReadOnlyDictionary<string, TriStateNpcProfile> Profiles { get { lock (_sync) return new Dictionary<string, TriStateNpcProfile>(_profiles); } }

    public ValueTask<ConfigHotReloadResult> ApplyHotReloadAsync(string draftJson, string operatorName, CancellationToken ct = default)
    {
        lock (_sync)
        {
            string before = CurrentVersion;
            string? error = null;
            List<TriStateNpcProfile>? parsed = null;
            try
            {
                // Both a blank draft and the literal JSON null give null here, and both are
                // reported as "not an array".
                parsed = string.IsNullOrWhiteSpace(draftJson) ? null : JsonSerializer.Deserialize<List<TriStateNpcProfile>>(draftJson, JsonOpts);
                // A single null element or blank npc_id rejects the whole batch before anything is
                // written.
                if (parsed == null) error = "NPC 三态配置草稿必须是资料数组。";
                else if (parsed.Exists(p => p == null || string.IsNullOrWhiteSpace(p.NpcId))) error = "NPC 三态资料缺少 npc_id。";
            }
            catch (JsonException ex)
            {
                error = "NPC 三态配置草稿 JSON 解析失败：" + ex.Message;
            }

            if (error != null)
                return ValueTask.FromResult(new ConfigHotReloadResult(false, DomainKeyConst, before, CurrentVersion, operatorName, DateTimeOffset.UtcNow, error));

            // The key is trimmed but the stored profile keeps its original NpcId, so "a" and " a "
            // overwrite the same key and the last one in the array wins. Ids absent from the draft
            // keep their old profiles.
            foreach (var p in parsed!) _profiles[p.NpcId.Trim()] = p;
            CurrentVersion = "v" + (++_revision);
            return ValueTask.FromResult(new ConfigHotReloadResult(true, DomainKeyConst, before, CurrentVersion, operatorName, DateTimeOffset.UtcNow));
        }
    }
}
