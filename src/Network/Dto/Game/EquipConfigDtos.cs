using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Carries no fields; the request type alone selects the equipment config reply.
/// </summary>
public sealed class EquipConfigRequestDto
{
}

/// <summary>
/// 装备系统 meta 配置。对应客户端旧协议的 5 段配置字符串：
/// forge、ling、minglu/yupo、stake、design。它不是角色存档，只用于强化、
/// 淬灵、铭录、赋石和设计等只读/配置类界面。
/// 字段的具体格式必须尽量保持旧服 [game/configdata.php] 输出的原样（客户端直接按旧规则解析），
/// 不做任何改写。
/// </summary>
public sealed class EquipConfigResponseDto
{
    /// <summary>
    /// The five strings below are passed through as raw text for the client's own parser, so they
    /// must never be reformatted or re-serialized.
    /// </summary>
    [JsonPropertyName("success")] public bool Success { get; set; }
    [JsonPropertyName("reason")] public string? Reason { get; set; }

    /// <summary>强化系统配置，旧服 [game/configdata.php] E48。</summary>
    [JsonPropertyName("forge_json")] public string? ForgeJson { get; set; }

    /// <summary>淬灵系统配置，旧服 [game/configdata.php] E49。</summary>
    [JsonPropertyName("ling_json")] public string? LingJson { get; set; }

    /// <summary>铭录/玉魄系统配置，旧服 [game/configdata.php] E50。</summary>
    [JsonPropertyName("yupo_json")] public string? YupoJson { get; set; }

    /// <summary>赋石系统配置，旧服 [game/configdata.php] E152。</summary>
    [JsonPropertyName("stone_json")] public string? StoneJson { get; set; }

    /// <summary>设计界面武器染色/样式配置，旧服 [game/configdata.php] E51。</summary>
    [JsonPropertyName("weapon_style_json")] public string? WeaponStyleJson { get; set; }
}
