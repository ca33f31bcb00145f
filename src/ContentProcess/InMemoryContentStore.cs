/*
 * Dictionary-backed IContentStore that deep-clones documents going in through Put and coming out
 * through TryGet, so callers can edit the objects they hold without changing stored state.
 */
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>内存文档存储。</summary>
public sealed class InMemoryContentStore : IContentStore
{
    /// <summary>id到(文档, 修订号)；修订号仅作变更同一性旗，必无语义。</summary>
    private readonly Dictionary<string, (JsonObject Doc, string Revision)> _docs =
        new(StringComparer.Ordinal);

    public long Revision { get; private set; }

    /// <summary>
    /// Returns the dictionary's live key view, so it reflects later Put and Remove calls.
    /// </summary>
    public IReadOnlyCollection<string> ListIds() => _docs.Keys;

    public bool TryGet(string id, out JsonObject? doc, out string revision)
    {
        if (_docs.TryGetValue(id, out var entry))
        {
            // The caller gets a deep clone; edits to it reach the store only when passed back
            // through Put.
            doc = (JsonObject)entry.Doc.DeepClone();
            revision = entry.Revision;
            return true;
        }
        doc = null;
        revision = "";
        return false;
    }

    public void Put(string id, JsonObject doc, string revision)
    {
        // Put stores a clone, so later changes to the caller's object do not alter the stored
        // copy.
        _docs[id] = ((JsonObject)doc.DeepClone(), revision);
    }

    public bool Remove(string id) => _docs.Remove(id);
    /// <summary>
    /// In this class only BumpRevision changes Revision; Put and Remove leave it unchanged.
    /// </summary>
    public void BumpRevision() => Revision += 1;

    /// <summary>载入门禁据所起始载体置键码。</summary>
    public void Seed(string id, JsonObject doc) => _docs[id] = (doc, "r1");
}
