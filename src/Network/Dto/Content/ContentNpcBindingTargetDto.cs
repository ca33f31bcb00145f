using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Content;

/// <summary>
/// `POST /interact` 响应 `binding_target`：与 legacy `npc_dialog` 事件上携带的 NPC 服务标识字段对齐。<br/>
/// 服务端唯一算法：与请求体 `{ scene_id, npc_id }` **组合**（`docs/07` / `docs/09`）。<br/>
/// 若上游定义了运行时踏入 NPC 绑定距离（现有 `npc_dialog` 载体无独立字段），可经
/// `content_runtime_hooks.npc_dialog_binding_distance_player_units` 转换为
/// 世界单位并输出此处；否则以服务器实测距离、<c>SceneNpc.interaction_distance</c> 与 `content_definitions` 固定阈值参与执行判定。
/// </summary>
public sealed class ContentNpcBindingTargetDto
{
    /// <summary>
    /// Echoes the request's scene_id; together with npc_id it forms the service target.
    /// </summary>
    [JsonPropertyName("scene_id")]
    public int SceneId { get; set; }

    [JsonPropertyName("npc_id")]
    public int NpcId { get; set; }

    /// <summary>无厘米上游定义时的世界绝对单位（`docs/09` **NpcBindingTargetEnvelope**）。</summary>
    [JsonPropertyName("interaction_distance_world")]
    public double InteractionDistanceWorld { get; set; }

    /// <summary>
    /// Defaults to an empty string when unset; it names how InteractionDistanceWorld is measured.
    /// </summary>
    [JsonPropertyName("distance_metric")]
    public string DistanceMetric { get; set; } = "";
}
