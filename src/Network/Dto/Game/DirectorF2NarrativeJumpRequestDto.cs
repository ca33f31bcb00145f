using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 导演专场 F2 / GM5 — 服务器档剧本跳转请求。
///
/// <para>
/// 字段约定：
/// <list type="bullet">
///   <item><description><c>SceneKey</c>（必填）— 推荐剧本 / cluster 键。</description></item>
///   <item><description><c>EntryId</c>（可选）— 具体分镜 / encounter 入口 id。</description></item>
///   <item><description><c>AutoStartFlow</c>（默认 <c>true</c>）— 自动启动流程。</description></item>
///   <item><description><c>GrantPrerequisiteFlags</c>（默认 <c>true</c>）— 自动补前置 flag。</description></item>
/// </list>
/// </para>
/// </summary>
public sealed class DirectorF2NarrativeJumpRequestDto
{
    /// <summary>
    /// Required per the summary above; the empty-string default means a missing key reaches the
    /// handler as "" rather than null.
    /// </summary>
    [JsonPropertyName("scene_key")]
    public string SceneKey { get; set; } = string.Empty;

    [JsonPropertyName("entry_id")]
    public string? EntryId { get; set; }

    /// <summary>
    /// Both flags default to true, so a request that omits them auto-starts the flow and grants
    /// prerequisite flags.
    /// </summary>
    [JsonPropertyName("auto_start_flow")]
    public bool AutoStartFlow { get; set; } = true;

    [JsonPropertyName("grant_prerequisite_flags")]
    public bool GrantPrerequisiteFlags { get; set; } = true;
}
