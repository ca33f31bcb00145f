/*
 * Holds a catalog of flow definitions, compiled flow programs, JSON documents and text entries,
 * together with sets that mark seed ids and overridden ids. Flow and program lookups return a copy
 * made by a JSON serialize/deserialize round trip, so callers never receive the stored instance.
 * ComputeDigest hashes documents and texts in ordinal key order with SHA-256, so equal content
 * gives the same hex string whatever order the dictionaries were filled in. CreateReadOnlyStore
 * wraps the snapshot in a content store that puts snapshot documents ahead of or behind a fallback
 * store, and it throws on every write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess
{
    public sealed class FlowCatalogSnapshot
    {
        public string Version { get; }
        public string Digest { get; }
        public DateTimeOffset CreatedAtUtc { get; }

        public IReadOnlyDictionary<string, FlowDefinition> Flows { get; }

        public IReadOnlyDictionary<string, FlowProgram> CompiledPrograms { get; }

        public IReadOnlyDictionary<string, JsonObject> Documents { get; }

        public IReadOnlyDictionary<string, string> Texts { get; }

        public IReadOnlySet<string> SeedFlowIds { get; }

        public IReadOnlySet<string> OverriddenFlowIds { get; }

        public IReadOnlySet<string> OverriddenDocIds { get; }

        public IReadOnlySet<string> OverriddenTextKeys { get; }

        public FlowCatalogSnapshot(
            string version,
            string digest,
            DateTimeOffset createdAtUtc,
            IReadOnlyDictionary<string, FlowDefinition> flows,
            IReadOnlyDictionary<string, FlowProgram> compiledPrograms,
            IReadOnlyDictionary<string, JsonObject> documents,
            IReadOnlyDictionary<string, string> texts,
            IReadOnlySet<string>? seedFlowIds = null,
            IReadOnlySet<string>? overriddenFlowIds = null,
            IReadOnlySet<string>? overriddenDocIds = null,
            IReadOnlySet<string>? overriddenTextKeys = null)
        {
            // A null or whitespace version becomes "flows-init", and a null digest becomes an
            // empty string, so neither property is ever null.
            Version = string.IsNullOrWhiteSpace(version) ? "flows-init" : version;
            Digest = digest ?? string.Empty;
            CreatedAtUtc = createdAtUtc;
            Flows = flows;
            CompiledPrograms = compiledPrograms;
            Documents = documents;
            Texts = texts;
            // Each id set that is not supplied becomes an empty ordinal set, so the store and
            // callers can call Contains without checking for null.
            SeedFlowIds = seedFlowIds ?? new HashSet<string>(StringComparer.Ordinal);
            OverriddenFlowIds = overriddenFlowIds ?? new HashSet<string>(StringComparer.Ordinal);
            OverriddenDocIds = overriddenDocIds ?? new HashSet<string>(StringComparer.Ordinal);
            OverriddenTextKeys = overriddenTextKeys ?? new HashSet<string>(StringComparer.Ordinal);
        }

        /// <summary>
        /// The digest is computed over two empty dictionaries, which means zero bytes are hashed,
        /// so every empty snapshot has the same digest. CreatedAtUtc is taken from the current
        /// clock.
        /// </summary>
        public static FlowCatalogSnapshot Empty(string version = "flows-empty")
            => new(
                version: version,
                digest: ComputeDigest(new Dictionary<string, JsonObject>(StringComparer.Ordinal), new Dictionary<string, string>(StringComparer.Ordinal)),
                createdAtUtc: DateTimeOffset.UtcNow,
                flows: new Dictionary<string, FlowDefinition>(StringComparer.Ordinal),
                compiledPrograms: new Dictionary<string, FlowProgram>(StringComparer.Ordinal),
                documents: new Dictionary<string, JsonObject>(StringComparer.Ordinal),
                texts: new Dictionary<string, string>(StringComparer.Ordinal));

        public bool TryGetFlow(string flowId, out FlowDefinition flow)
        {
            // A null or whitespace id returns false before the dictionary is consulted, so a null
            // key never reaches TryGetValue.
            if (!string.IsNullOrWhiteSpace(flowId) && Flows.TryGetValue(flowId, out var value))
            {
                // The serialize/deserialize round trip gives the caller a separate FlowDefinition.
                // Only the data that JsonSerializer writes and reads back ends up in that copy.
                flow = JsonSerializer.Deserialize<FlowDefinition>(
                    JsonSerializer.Serialize<FlowDefinition>(value))!;
                return true;
            }

            flow = null!;
            return false;
        }

        public bool TryGetCompiledProgram(string flowId, out FlowProgram program)
        {
            if (!string.IsNullOrWhiteSpace(flowId) && CompiledPrograms.TryGetValue(flowId, out var value))
            {
                program = JsonSerializer.Deserialize<FlowProgram>(
                    JsonSerializer.Serialize<FlowProgram>(value))!;
                return true;
            }

            program = null!;
            return false;
        }

        public bool TryGetText(string key, out string text)
        {
            // Text values are strings and are handed back as stored, with no copy made.
            if (!string.IsNullOrWhiteSpace(key) && Texts.TryGetValue(key, out var value))
            {
                text = value;
                return true;
            }

            text = string.Empty;
            return false;
        }

        public IVersionedContentStore CreateReadOnlyStore(
            IContentStore? fallbackStore = null,
            bool preferSnapshotDocuments = true)
            => new SnapshotReadOnlyContentStore(this, fallbackStore, preferSnapshotDocuments);

        internal static string ComputeDigest(
            IReadOnlyDictionary<string, JsonObject> documents,
            IReadOnlyDictionary<string, string> texts)
        {
            // Every entry appends the bytes of its prefix, key, "=", value and a newline. For
            // example, document "a" holding {"x":1} adds D:a={"x":1}\n. All documents are hashed
            // before any text. The "D:" and "T:" prefixes keep a document and a text that share a
            // key and value from producing identical input.
            using var sha = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);

            foreach (var item in documents.OrderBy(static p => p.Key, StringComparer.Ordinal))
            {
                AppendString(sha, "D:");
                AppendString(sha, item.Key);
                AppendString(sha, "=");
                AppendString(sha, item.Value.ToJsonString());
                AppendString(sha, "\n");
            }

            foreach (var item in texts.OrderBy(static p => p.Key, StringComparer.Ordinal))
            {
                AppendString(sha, "T:");
                AppendString(sha, item.Key);
                AppendString(sha, "=");
                AppendString(sha, item.Value);
                AppendString(sha, "\n");
            }

            // SHA-256 yields 32 bytes, so the result is a 64-character lowercase hex string.
            return Convert.ToHexString(sha.GetHashAndReset()).ToLowerInvariant();
        }

        private static void AppendString(IncrementalHash sha, string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value);
            sha.AppendData(bytes);
        }

        private sealed class SnapshotReadOnlyContentStore : IVersionedContentStore, IContentStore
        {
            private readonly FlowCatalogSnapshot _snapshot;
            private readonly IContentStore? _fallback;
            private readonly bool _preferSnapshot;

            public SnapshotReadOnlyContentStore(
                FlowCatalogSnapshot snapshot,
                IContentStore? fallback,
                bool preferSnapshot)
            {
                _snapshot = snapshot;
                _fallback = fallback;
                _preferSnapshot = preferSnapshot;
            }

            /// <summary>
            /// The version is read from the snapshot on each call.
            /// </summary>
            public string CatalogVersion => _snapshot.Version;

            /// <summary>
            /// The view cannot change, so it returns itself as its own snapshot.
            /// </summary>
            public IContentStore CaptureSnapshotStore()
                => this;

            /// <summary>
            /// The revision is fixed at zero because nothing can be written to this store.
            /// </summary>
            public long Revision => 0L;

            public IReadOnlyCollection<string> ListIds()
            {
                // Without a fallback, the ids are exactly the snapshot's document keys.
                if (_fallback is null)
                {
                    return _snapshot.Documents.Keys.ToArray();
                }

                // With a fallback, the result is the union of the fallback's ids and the preferred
                // snapshot ids that exist in Documents. For example, take fallback {a,b},
                // documents {b,c} and overridden {c,d} with _preferSnapshot false. Here d is
                // dropped because it has no document, and the result is {a,b,c}.
                var merged = new HashSet<string>(_fallback.ListIds(), StringComparer.Ordinal);
                var preferred = _preferSnapshot
                    ? _snapshot.Documents.Keys
                    : (IEnumerable<string>)_snapshot.OverriddenDocIds;
                foreach (var id in preferred)
                {
                    if (_snapshot.Documents.ContainsKey(id)) merged.Add(id);
                }

                return merged.ToArray();
            }

            public bool TryGet(string id, out JsonObject doc, out string revision)
            {
                // The snapshot answers first when it is preferred or when the id is marked as
                // overridden. Otherwise, if a fallback exists, its answer is final, even when it
                // returns false. Only a store with no fallback falls through to the snapshot for
                // ids that are not preferred.
                if ((_preferSnapshot || _snapshot.OverriddenDocIds.Contains(id))
                    && _snapshot.Documents.TryGetValue(id, out var snapshotDoc))
                {
                    // DeepClone makes sure that edits to the returned object cannot change the
                    // snapshot's stored document.
                    doc = (JsonObject)snapshotDoc.DeepClone();
                    revision = ReadRevision(doc);
                    return true;
                }

                if (_fallback is not null)
                {
                    return _fallback.TryGet(id, out doc, out revision);
                }

                if (_snapshot.Documents.TryGetValue(id, out snapshotDoc))
                {
                    doc = (JsonObject)snapshotDoc.DeepClone();
                    revision = ReadRevision(doc);
                    return true;
                }

                doc = null!;
                revision = string.Empty;
                return false;
            }

            public bool TryGetText(string key, out string text)
            {
                // Texts always come from the snapshot first, whatever _preferSnapshot is set to.
                // The fallback is asked only for keys the snapshot lacks.
                if (_snapshot.Texts.TryGetValue(key, out text!)) return true;
                if (_fallback is not null && _fallback.TryGetText(key, out text)) return true;

                text = string.Empty;
                return false;
            }

            /// <summary>
            /// Put, Remove and BumpRevision all throw NotSupportedException, so this view never
            /// changes its contents.
            /// </summary>
            public void Put(string id, JsonObject doc, string revision)
                => throw new NotSupportedException("FlowCatalogSnapshot 内容视图只读");

            public bool Remove(string id)
                => throw new NotSupportedException("FlowCatalogSnapshot 内容视图只读");

            public void BumpRevision()
                => throw new NotSupportedException("FlowCatalogSnapshot 内容视图只读");

            private static string ReadRevision(JsonObject doc)
            {
                // The revision is read from the top-level "revision" first, then from
                // "document.revision". If neither is present it defaults to "r1".
                var revision = doc["revision"]?.GetValue<string>();
                if (revision is null)
                {
                    revision = doc["document"]?["revision"]?.GetValue<string>() ?? "r1";
                }

                return revision;
            }
        }
    }
}
