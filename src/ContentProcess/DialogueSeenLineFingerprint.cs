using System;
using System.Security.Cryptography;
using System.Text;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// 对话「已见台词」去重键（跨 <b>完整</b> flow 持久化；用于 F2 左栏与 F3「仅已读」）。
/// 带上 <c>flow_id</c> 命名空间避免跨文档碰撞；
/// 同一节点里 <c>text_key</c> 可被不同语言/不同内容覆盖，因此键加入「解析后文本指纹」段。
/// </summary>
/// <remarks>
/// 不叠加 <c>selectedLang</c> 分区：持久化键与存档/seen 集对语言状态无信赖链。
/// </remarks>
public static class DialogueSeenLineFingerprint
{
    /// <summary>SharedPreferences 键前缀（与全局语言无关）。</summary>
    public const string SeenStorageKeyPrefix = "ledger.codex.seen.";

    /// <summary>
    /// 构造稳定台词键。
    /// <paramref name="resolvedOrRawTemplate"/> 宜为已解析后的可见段加工期字面量；muted 等无文本时传空串。
    /// </summary>
    public static string ComputeLineKey(
        string flowId,
        string nodeId,
        string textKey,
        string resolvedOrRawTemplate)
    {
        var f = (flowId ?? string.Empty).Trim();
        var n = (nodeId ?? string.Empty).Trim();
        var tk = (textKey ?? string.Empty).Trim();
        var body = resolvedOrRawTemplate ?? string.Empty;
        // The fingerprint covers the trimmed text key plus the body exactly as given, untrimmed,
        // so a change in whitespace in the resolved text gives a new key. The first 8 hex chars of
        // the SHA-256 are kept.
        var fp = ComputeSha256HexPrefix(tk + body, 8);
        // Format is flowId:nodeId:fp, and the flow segment comes first so ExtractFlowIdFromLineKey
        // can read it back. A flow id that contains ':' gets cut short when it is read back.
        return $"{f}:{n}:{fp}";
    }

    /// <summary>将 flow 身份哈希为 SharedPreferences key 后缀（规避 flow_id 含特殊字符）。</summary>
    public static string BuildFlowStorageKey(string flowId)
    {
        // A null, empty or blank flow id maps to "_default", so all such flows share one storage
        // key. Other ids are trimmed before hashing.
        var f = string.IsNullOrWhiteSpace(flowId) ? "_default" : flowId.Trim();
        // The flow id is hashed to 16 hex chars so that any characters in it can be used as a
        // storage key suffix.
        return SeenStorageKeyPrefix + ComputeSha256HexPrefix(f, 16);
    }

    /// <summary>从规范 <c>line_key</c> 解析 <c>flow_id:node_id:fp</c> 中的 flow 身份段（失败返回空串）。</summary>
    public static string ExtractFlowIdFromLineKey(string lineKey)
    {
        if (string.IsNullOrWhiteSpace(lineKey)) return string.Empty;
        var p = lineKey.IndexOf(':');
        // A leading ':' (p == 0) or no ':' at all gives an empty string rather than a blank flow
        // id.
        return p > 0 ? lineKey[..p].Trim() : string.Empty;
    }

    private static string ComputeSha256HexPrefix(string raw, int hexLength)
    {
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(raw));
        var hex = Convert.ToHexString(hash).ToLowerInvariant();
        // Asking for 64 or more chars returns the full lowercase digest.
        return hexLength >= hex.Length ? hex : hex[..hexLength];
    }
}
