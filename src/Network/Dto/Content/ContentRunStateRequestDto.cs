using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Content;

/// <summary>
/// `POST /api/v1/game/run/state`：按 <c>run_id</c> 幂等重建 resume（`docs/09` 推荐）。
/// </summary>
public sealed class ContentRunStateRequestDto
{
    /// <summary>
    /// Defaults to an empty string, so a missing key never leaves this null.
    /// </summary>
    [JsonPropertyName("run_id")]
    public string RunId { get; set; } = "";
}
