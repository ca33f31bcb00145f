using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Content;

/// <summary>
/// 当前场景内「传送阵」小地图标识（`event_id` 除与 transfer 挂接外，约定与列表内唯一）。
/// </summary>
public sealed record ContentSceneMinimapTransferDto(
    [property: JsonPropertyName("event_id")] int EventId,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("x")] double X,
    [property: JsonPropertyName("y")] double Y);
