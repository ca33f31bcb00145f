/*
 * Holds the catalog of content flows as a versioned, hot-reloadable config domain. TryBuild parses
 * a draft JSON and compiles it into a FlowCatalogSnapshot, which either becomes current or is
 * rejected with its errors. Every accepted snapshot, including the initial one, stays in an
 * in-memory history keyed by version, and rollback and history reads use that history. After
 * construction, every read or write of the current snapshot and the history takes one lock, so a
 * preview, reload or rollback sees a single consistent state.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// 内容流水线配置域：草稿 <c>{flows:[FlowDefinition], documents:{id:文档}, texts:{键:文本}}</c>
/// 经编译成冻结的 <see cref="FlowCatalogSnapshot"/>；每次热更生成新版本，内存保留历史以便回滚。
/// </summary>
public sealed class ContentFlowsConfigDomain : IVersionedConfigDomain
{
    public const string Key = "content_flows";

    private readonly object _gate = new();
    /// <summary>
    /// Version keys compare case-insensitively, so "Flows-V1" and "flows-v1" are the same version
    /// for both the duplicate check and rollback.
    /// </summary>
    private readonly Dictionary<string, (FlowCatalogSnapshot Snapshot, string Operator, string Summary)> _history =
        new(StringComparer.OrdinalIgnoreCase);
    private FlowCatalogSnapshot _current;
    /// <summary>
    /// Counts automatically numbered versions. It advances before the draft is built, so a failed
    /// automatic reload still uses up its number.
    /// </summary>
    private int _versionCounter;

    public ContentFlowsConfigDomain(FlowCatalogSnapshot? initial = null)
    {
        // Without an initial catalog, an empty one versioned "flows-init" becomes current and is
        // recorded in history, so it can be rolled back to later.
        _current = initial ?? FlowCatalogSnapshot.Empty("flows-init");
        _history[_current.Version] = (_current, "system_init", "初始流程目录");
    }

    public string DomainKey => Key;

    public string CurrentVersion { get { lock (_gate) return _current.Version; } }

    /// <summary>The active catalog; runs read it through <see cref="FlowCatalogSnapshot.CreateReadOnlyStore"/>.</summary>
    public FlowCatalogSnapshot Current { get { lock (_gate) return _current; } }

    public IReadOnlyList<KnobDescriptor> GetKnobs() => Array.Empty<KnobDescriptor>();

    public HealthCheckReport CheckHealth()
    {
        // Reports no issues, only the domain key and the current version.
        lock (_gate) return new HealthCheckReport(Key, _current.Version, Array.Empty<HealthCheckIssue>());
    }

    public ConfigDiffPreview PreviewDiff(string draftJson)
    {
        lock (_gate)
        {
            // Preview builds under the version "preview" and touches neither history nor the
            // counter. A failed build returns a failed preview that carries the build errors both
            // joined into one text and as a list.
            if (!TryBuild(draftJson, "preview", out var draft, out var errors))
                return new ConfigDiffPreview(Key, _current.Version, false, string.Join("；", errors), Array.Empty<string>(), errors);
            // Changed keys are the union of document ids and text keys that were added, removed or
            // altered. Documents compare as JSON trees and texts compare as ordinal strings, and
            // Distinct merges an id that appears in both. Example: current texts {a:x, b:y} and
            // draft texts {a:x, c:z} give b and c.
            var changed = Changed(_current.Documents, draft!.Documents, (a, b) => JsonNode.DeepEquals(a, b))
                .Concat(Changed(_current.Texts, draft.Texts, string.Equals)).Distinct().ToArray();
            return new ConfigDiffPreview(Key, _current.Version, true,
                $"流程{draft.Flows.Count}个、文档{draft.Documents.Count}份、文本{draft.Texts.Count}条；变更{changed.Length}项", changed);
        }
    }

    public ValueTask<ConfigHotReloadResult> ApplyHotReloadAsync(string draftJson, string operatorName, CancellationToken ct = default)
        => ApplyHotReloadAsync(draftJson, operatorName, null, ct);

    /// <summary>A blank preferred version takes the next "flows-vN"; an existing version is never replaced.</summary>
    public ValueTask<ConfigHotReloadResult> ApplyHotReloadAsync(string draftJson, string operatorName, string? preferredVersion,
        CancellationToken ct = default)
    {
        lock (_gate)
        {
            var previous = _current.Version;
            // A preferred version is trimmed, and a blank one takes the next counter value.
            // Example: after two automatic reloads, the third becomes flows-v3.
            var version = string.IsNullOrWhiteSpace(preferredVersion) ? $"flows-v{++_versionCounter}" : preferredVersion.Trim();
            // The duplicate check runs before the build, so reusing any stored version, flows-init
            // included, fails without compiling the draft.
            if (_history.ContainsKey(version))
                return ValueTask.FromResult(Fail(previous, operatorName, "版本号已存在: " + version));
            if (!TryBuild(draftJson, version, out var snapshot, out var errors))
                return ValueTask.FromResult(Fail(previous, operatorName, string.Join("；", errors)));
            // Only a successful build replaces the current snapshot and adds a history entry. A
            // failure leaves both untouched.
            _current = snapshot!;
            _history[version] = (snapshot!, operatorName, $"流程{snapshot!.Flows.Count}个");
            return ValueTask.FromResult(new ConfigHotReloadResult(true, Key, previous, version, operatorName, DateTimeOffset.UtcNow));
        }
    }

    public ValueTask<ConfigHotReloadResult> RollbackAsync(string targetVersion, CancellationToken ct = default)
    {
        lock (_gate)
        {
            var previous = _current.Version;
            // Rollback only switches which stored snapshot is current. History stays as it is, and
            // the automatic version counter keeps counting from where it was.
            if (!_history.TryGetValue(targetVersion ?? "", out var entry))
                return ValueTask.FromResult(Fail(previous, "rollback", "内存中无该版本: " + targetVersion));
            _current = entry.Snapshot;
            return ValueTask.FromResult(new ConfigHotReloadResult(true, Key, previous, _current.Version, "rollback", DateTimeOffset.UtcNow));
        }
    }

    public bool TryGetHistorySnapshot(string version, out FlowCatalogSnapshot? snapshot)
    {
        lock (_gate)
        {
            snapshot = _history.TryGetValue(version ?? "", out var entry) ? entry.Snapshot : null;
            return snapshot is not null;
        }
    }

    /// <summary>The draft that rebuilds <paramref name="snapshot"/>: flows, the documents that are not flows, and texts.</summary>
    public string ExportSnapshotDraftJson(FlowCatalogSnapshot snapshot, JsonSerializerOptions? options)
    {
        // Flows go under "flows" and are left out of "documents", because TryBuild seeds each flow
        // as a document itself and would reject the same id seen twice as a duplicate. Documents
        // are deep-cloned because a JsonNode can belong to only one parent.
        var draft = new JsonObject
        {
            ["flows"] = new JsonArray(snapshot.Flows.Values.Select(flow => JsonSerializer.SerializeToNode(flow)).ToArray()),
            ["documents"] = new JsonObject(snapshot.Documents.Where(pair => !snapshot.Flows.ContainsKey(pair.Key))
                .Select(pair => KeyValuePair.Create(pair.Key, (JsonNode?)pair.Value.DeepClone()))),
            ["texts"] = new JsonObject(snapshot.Texts.Select(pair => KeyValuePair.Create(pair.Key, (JsonNode?)JsonValue.Create(pair.Value)))),
        };
        return draft.ToJsonString(options);
    }

    public IReadOnlyList<ConfigVersionSnapshotInfo> GetInMemorySnapshotInfos()
    {
        // Each entry reports the operator and summary stored when it was added, together with the
        // snapshot's creation time.
        lock (_gate)
            return _history.Select(pair => new ConfigVersionSnapshotInfo(Key, pair.Key, pair.Value.Operator,
                pair.Value.Snapshot.CreatedAtUtc, pair.Value.Summary, 0, "")).ToArray();
    }

    /// <summary>
    /// Every flow is compiled against the draft's own documents into a hashed program; one
    /// failing flow rejects the whole draft.
    /// </summary>
    private static bool TryBuild(string draftJson, string version, out FlowCatalogSnapshot? snapshot, out List<string> errors)
    {
        snapshot = null;
        errors = [];
        List<FlowDefinition> flows;
        Dictionary<string, JsonObject> documents;
        Dictionary<string, string> texts;
        try
        {
            // Missing sections default to empty, so "{}" builds an empty catalog. Text that is not
            // a JSON object, or a section of the wrong shape, ends in the single parse error.
            var root = JsonNode.Parse(draftJson) as JsonObject ?? throw new JsonException("草稿须为对象");
            flows = root["flows"]?.Deserialize<List<FlowDefinition>>() ?? [];
            documents = root["documents"]?.Deserialize<Dictionary<string, JsonObject>>() ?? [];
            texts = root["texts"]?.Deserialize<Dictionary<string, string>>() ?? [];
        }
        catch (JsonException exception)
        {
            errors.Add("草稿解析失败: " + exception.Message);
            return false;
        }
        var store = new InMemoryContentStore();
        // Plain documents are seeded first and then each flow as its own document, so a flow whose
        // id matches a document or another flow is reported as a duplicate.
        foreach (var (id, doc) in documents) store.Seed(id, doc);
        foreach (var flow in flows)
        {
            // An invalid flow id is recorded and not seeded, and the loop continues, so all id
            // errors are reported together.
            if (!ContentIds.TryValidate(flow.Document.Id, out var idError)) { errors.Add(idError); continue; }
            if (!store.ListIds().Contains(flow.Document.Id)) store.Seed(flow.Document.Id, JsonSerializer.SerializeToNode(flow)!.AsObject());
            else errors.Add("id 重复: " + flow.Document.Id);
        }
        // Compilation starts only when every flow id is valid and unique, because flows compile
        // against the fully seeded store.
        if (errors.Count > 0) return false;
        var textStore = new DraftStore(store, texts);
        var programs = new Dictionary<string, FlowProgram>(StringComparer.Ordinal);
        foreach (var flow in flows)
        {
            // Every flow is compiled even after one fails, so all compile issues come back
            // together.
            if (FlowProgramCompiler.TryCompile(flow, textStore, out var program, out var issues)) programs[flow.Document.Id] = program;
            else errors.AddRange(issues);
        }
        if (errors.Count > 0) return false;
        // The snapshot's documents include the flows as seeded JSON, and the digest covers those
        // documents together with the texts.
        var allDocuments = store.ListIds().ToDictionary(id => id, id => { store.TryGet(id, out var doc, out _); return doc!; }, StringComparer.Ordinal);
        snapshot = new FlowCatalogSnapshot(version, FlowCatalogSnapshot.ComputeDigest(allDocuments, texts), DateTimeOffset.UtcNow,
            flows.ToDictionary(flow => flow.Document.Id, StringComparer.Ordinal), programs, allDocuments, texts);
        return true;
    }

    /// <summary>
    /// A key present on only one side counts as changed. A key present on both sides is decided by
    /// the supplied comparison.
    /// </summary>
    private static IEnumerable<string> Changed<T>(IReadOnlyDictionary<string, T> before, IReadOnlyDictionary<string, T> after, Func<T, T, bool> same) =>
        before.Keys.Union(after.Keys).Where(key => !before.TryGetValue(key, out var a) || !after.TryGetValue(key, out var b) || !same(a, b));

    /// <summary>
    /// A failed result reports the unchanged version as both the previous and the resulting
    /// version, along with the message.
    /// </summary>
    private static ConfigHotReloadResult Fail(string version, string operatorName, string message) =>
        new(false, Key, version, version, operatorName, DateTimeOffset.UtcNow, message);

    /// <summary>The draft's documents with its texts, so compiled programs pack the texts they reference.</summary>
    private sealed class DraftStore(InMemoryContentStore inner, IReadOnlyDictionary<string, string> texts) : IContentStore
    {
        public long Revision => inner.Revision;
        public IReadOnlyCollection<string> ListIds() => inner.ListIds();
        public bool TryGet(string id, out JsonObject? doc, out string revision) => inner.TryGet(id, out doc, out revision);
        public void Put(string id, JsonObject doc, string revision) => inner.Put(id, doc, revision);
        public bool Remove(string id) => inner.Remove(id);
        public void BumpRevision() => inner.BumpRevision();
        /// <summary>
        /// Only text lookup differs from the inner store: texts come from the draft's "texts"
        /// section, not from stored documents.
        /// </summary>
        public bool TryGetText(string key, out string text) => texts.TryGetValue(key, out text!);
    }
}
