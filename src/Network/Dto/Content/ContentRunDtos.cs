/*
 * Holds the request bodies for querying a background storyline run's state and for aborting runs,
 * both keyed by run_id.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Content;

/// <summary>故事线后台运行状态查询。</summary>
public sealed class ContentRunStateRequestDto
{
    [JsonPropertyName("run_id")]
    public string RunId { get; set; } = "";
}

/// <summary>清除卡死的故事线 Run。</summary>
public sealed class ContentRunAbortRequestDto
{
    /// <summary>
    /// RunId is nullable here, unlike in the state request, so an abort request can be sent without
    /// one.
    /// </summary>
    [JsonPropertyName("run_id")]
    public string? RunId { get; set; }

    [JsonPropertyName("abort_all_active")]
    public bool AbortAllActive { get; set; }
}
