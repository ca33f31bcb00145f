using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Content;

/// <summary>item_submit 面板的 input_schema：提交哪一种物品、多少个（均须显式正整数）。</summary>
public sealed class ContentItemSubmitSchemaDto
{
    /// <summary>
    /// No JsonRequired here, so a missing item_id or count reads as 0.
    /// </summary>
    [JsonPropertyName("item_id")] public int ItemId { get; set; }
    [JsonPropertyName("count")] public int Count { get; set; }
}

/// <summary>
/// 页面或跟随者引用的同账号角色外观（appearance_mode=base_equipped），由服务器解析后随激活快照下发。
/// </summary>
public sealed class ContentCharacterAppearanceDto
{
}
