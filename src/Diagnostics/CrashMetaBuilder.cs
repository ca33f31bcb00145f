/*
 * Serializes one crash's account id, version, OS, reason, session id and tail size into a compact
 * JSON object string, writing null strings as empty so each key is present.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.Diagnostics;

/// <summary>
/// 崩溃元数据 JSON 构建（纯静态）。含 sessionId，供与同一会话的日志关联。
/// </summary>
public static class CrashMetaBuilder
{
    /// <summary>序列化为压缩 JSON 字符串。<paramref name="os"/> 由边界代码传（例如 RuntimeInformation.OSDescription）。</summary>
    public static string Build(long accountId, string version, string os, string reason, string sessionId, long tailBytes)
    {
        // The anonymous type's property names become the JSON keys as written, e.g. accountId and
        // tailBytes.
        var meta = new
        {
            accountId,
            version = version ?? "",
            os = os ?? "",
            reason = reason ?? "",
            sessionId = sessionId ?? "",
            tailBytes,
        };
        return JsonSerializer.Serialize(meta);
    }
}
