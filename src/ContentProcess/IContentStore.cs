/*
 * Abstraction over a store of JSON documents keyed by id, each with its own string revision, plus
 * a store-wide numeric revision that is advanced through BumpRevision.
 */
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>审核候选文档集的运营存储抽象；与原磁盘为真理、以图之内存投影同语，不含双源可写。</summary>
public interface IContentStore
{
    /// <summary>修订号仅作整变更集内一次提交前置旗，不透给架构候选证明。</summary>
    long Revision { get; }
    IReadOnlyCollection<string> ListIds();

    /// <summary>读出文档副本；副本可变而不污运营存储，换锚自效用无需再登记。</summary>
    bool TryGet(string id, out JsonObject? doc, out string revision);
    void Put(string id, JsonObject doc, string revision);
    bool Remove(string id);
    void BumpRevision();

    /// <summary>界索引供外热物理键（切片 id）就地解而不碌 TryGet/FlowProgram 稳。</summary>
    bool TryGetText(string key, out string text)
    {
        text = "";
        return false;
    }
}
