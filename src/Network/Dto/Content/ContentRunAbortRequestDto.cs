using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Content;

/// <summary>
/// `POST /api/v1/game/run/abort`：撤离/中止内容 Run（`docs/09`）。<br/>
/// 提供 <c>run_id</c> 时结束指定 Run；否则可按角色结束所有 <c>active_run</c> 行。
/// </summary>
public sealed class ContentRunAbortRequestDto
{
    /// <summary>
    /// Nullable: null means no specific run was named, which opens the per-character abort path.
    /// </summary>
    [JsonPropertyName("run_id")]
    public string? RunId { get; set; }

    /// <summary>
    /// Defaults to false when the key is omitted.
    /// </summary>
    [JsonPropertyName("abort_all_active")]
    public bool AbortAllActive { get; set; }
}
