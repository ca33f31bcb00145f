using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Script;

/// <summary>
/// 실드(Shield) 처리 결과
/// </summary>
public sealed record ShieldResultPart(
    [property: JsonPropertyName("source_id")] int SourceId,
    [property: JsonPropertyName("source_name")] string SourceName,
    [property: JsonPropertyName("value")] long Value);
