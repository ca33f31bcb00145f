/*
 * Mirrors one account's wallet as sent by the server. Large currencies are long, while capped
 * resources such as stamina and vitality are int and arrive with their current maximums.
 * BagPageCount is left out when serialized as zero, and a payload lacking it deserializes to zero.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

/// <summary>钱包数据传输对象。服务器发送，Client 缓存货币数值。</summary>
[Serializable]
public class WalletDto
{
    /// <summary>
    /// Wallet record id, a value separate from AccountId; a payload missing either field yields 0.
    /// </summary>
    [JsonPropertyName("id")]
    public long Id { get; set; }

    /// <summary>
    /// Owning account id, non-nullable here, so a missing value reads as 0 rather than as absent.
    /// </summary>
    [JsonPropertyName("account_id")]
    public long AccountId { get; set; }

    /// <summary>银：通用流通货币。</summary>
    [JsonPropertyName("silver")]
    public long Silver { get; set; }

    /// <summary>仙玉：高价值货币。</summary>
    [JsonPropertyName("xianyu")]
    public long Xianyu { get; set; }

    /// <summary>元宝：绑定类游戏货币。</summary>
    [JsonPropertyName("yuanbao")]
    public long Yuanbao { get; set; }

    /// <summary>魂玉：账号共享货币，不穿越内容服。</summary>
    [JsonPropertyName("hun_yu")]
    public long HunYu { get; set; }

    /// <summary>活跃度：通用日活与周常完成资源；满时溢出继续作为任务贡献。</summary>
    [JsonPropertyName("activity_points")]
    public int ActivityPoints { get; set; }

    /// <summary>体力：PvE 玩法经营容量。</summary>
    [JsonPropertyName("stamina")]
    public int Stamina { get; set; }

    /// <summary>精力：PvP 玩法经营容量。</summary>
    [JsonPropertyName("vitality")]
    public int Vitality { get; set; }

    /// <summary>体力当前值随机制进度同步的服务器上限。</summary>
    [JsonPropertyName("max_stamina")]
    public int MaxStamina { get; set; }

    /// <summary>精力当前值随机制进度同步的服务器上限。</summary>
    [JsonPropertyName("max_vitality")]
    public int MaxVitality { get; set; }

    /// <summary>帮派贡献：团队玩法匹配费用。</summary>
    [JsonPropertyName("contribution")]
    public int Contribution { get; set; }

    /// <summary>整理入口需要的包裹页数量。旧服务端缺省时按不整理处理。</summary>
    [JsonPropertyName("bag_page_count")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int BagPageCount { get; set; }

    /// <summary>最后更新时间。</summary>
    [JsonPropertyName("last_updated_at")]
    public DateTime LastUpdatedAt { get; set; }

    /// <summary>服务器单调快照版本。</summary>
    [JsonPropertyName("snapshot_version")]
    public long SnapshotVersion { get; set; }
}
