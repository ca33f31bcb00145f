using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Wave-AW — POST <c>/game/achievement/share_request</c> request (server-side formatted share text).
/// </summary>
[Serializable]
public sealed class AchievementShareRequestDto
{
    /// <summary>
    /// Achievement id (achievement / milestone / pet banner puzzle 格式 "P{stage}_{index}" /
    /// 鬼哭窟 "S01_S{idx}" / 异兽 "T01_S{stage}" / 坐骑 "M{stage}_{mount_id}")。
    /// 服务端根据 id 自动识别池并 join 到 Achievement / Milestone / Mount 元数据。
    /// Mount<strong>皮肤子成就</strong> (<c>mount_skin_shop_*</c>) 分享将被拒绝;
    /// 门派等级态与 Module 一致,走 advance 而非 share_request。
    /// </summary>
    [JsonPropertyName("achievement_id")]
    public string AchievementId { get; set; } = string.Empty;

    /// <summary>分享通道: 0=好友, 1=频道, 2=社区（默认社区）。文本渲染相同, 仅记录 channel 维度。</summary>
    [JsonPropertyName("channel")]
    public int Channel { get; set; } = 2;
}

/// <summary>
/// Wave-AW — POST <c>/game/achievement/share_request</c> 响应。
/// </summary>
[Serializable]
public sealed class AchievementShareResponseDto
{
    /// <summary>
    /// False means the id was rejected, for example a mount skin sub-achievement, and
    /// formatted_text stays empty.
    /// </summary>
    [JsonPropertyName("ok")]
    public bool Ok { get; set; }

    /// <summary>
    /// Null on success; set together with ok=false.
    /// </summary>
    [JsonPropertyName("error_message")]
    public string? ErrorMessage { get; set; }

    /// <summary>
    /// 服务端格式化后的分享文本, 含成就显示名 / 前缀 / 描述 / 长链接 / 摘要。
    /// 多行字符串, LF 换行; 客户端无需二次拼接, 直接填给 ChatNet 客户端组件。
    /// </summary>
    [JsonPropertyName("formatted_text")]
    public string FormattedText { get; set; } = string.Empty;

    /// <summary>透传, 便于客户端自检。</summary>
    [JsonPropertyName("achievement_id")]
    public string AchievementId { get; set; } = string.Empty;
}
