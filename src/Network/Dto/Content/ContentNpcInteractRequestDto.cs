using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Content;

/// <summary>
/// `POST /api/v1/game/interact` 请求体：与 legacy 世界态一致的 `request_id` 与 **显式 NPC 服务目标**（**唯一**对话标识；
/// 暂未对玩家开放；设计/联调用；`docs/09` **NpcBindingTargetEnvelope**）。
/// </summary>
public sealed class ContentNpcInteractRequestDto
{
    [JsonPropertyName("request_id")]
    [JsonRequired]
    public string RequestId { get; set; } = "";

    /// <summary>
    /// JsonRequired makes deserialization throw when the key is absent, so a default 0 is never
    /// mistaken for a real id.
    /// </summary>
    [JsonPropertyName("scene_id")]
    [JsonRequired]
    public int SceneId { get; set; }

    [JsonPropertyName("npc_id")]
    [JsonRequired]
    public int NpcId { get; set; }

    /// <summary>
    /// Unknown keys are kept here rather than dropped; the value stays null when none are present.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }
}
