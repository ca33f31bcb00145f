using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Content;

/// <summary>
/// `response_kind = battle_continued` 时，同一 HTTP 响应 JSON 顶层紧邻 `battle` 的键。
/// </summary>
public sealed class ContentBattleContinuePushDto
{
    /// <summary>
    /// Defaults to an empty string, so a body without this key deserializes without a null.
    /// </summary>
    [JsonPropertyName("battle_id")]
    public string BattleId { get; set; } = "";
}
