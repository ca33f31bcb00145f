/*
 * Wire shapes for two flows. The first is a shop query request and the shop state reply, which
 * carries a balance, a currency defaulting to silver and item rows. The second is the yin-yang
 * ledger settlement: the server pushes YinYangLedgerOpenPushDto with a yang and a yin option, the
 * client answers with YinYangLedgerChooseRequestDto naming a hunt id and a choice, and
 * YinYangLedgerChooseResponseDto returns the grants and running totals.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// Also marked Serializable, while the JSON names come from the JsonPropertyName attributes.
    /// </summary>
    [Serializable]
    public class ShopQueryRequestDto
    {
        [JsonPropertyName("shop_id")]
        public string ShopId { get; set; } = "";
    }

    [Serializable]
    public class ShopStateDto
    {
        [JsonPropertyName("shop_id")]
        public string ShopId { get; set; } = "";

        [JsonPropertyName("display_name")]
        public string DisplayName { get; set; } = "";

        /// <summary>
        /// A 64-bit balance, so large currency totals do not overflow an int.
        /// </summary>
        [JsonPropertyName("balance")]
        public long Balance { get; set; }

        [JsonPropertyName("currency")]
        public string Currency { get; set; } = "silver";

        [JsonPropertyName("items")]
        public List<ShopItemDto> Items { get; set; } = new();
    }

    /// <summary>
    /// 阴阳结算中的单个可选项。
    /// </summary>
    public sealed class YinYangLedgerOptionDto
    {
        /// <summary>
        /// Defaults to "yang" even on YinOption, because both options are built with new(). The yin
        /// side needs its key set explicitly.
        /// </summary>
        public string ChoiceKey { get; set; } = "yang";

        public string TitleZh { get; set; } = string.Empty;

        public string BadgeZh { get; set; } = string.Empty;

        public string DescriptionZh { get; set; } = string.Empty;

        /// <summary>选中预览的奖励行。</summary>
        public List<string> RewardPreviewLines { get; set; } = new();
    }

    /// <summary>
    /// 阴阳结算弹窗推送。
    /// <para>客户端收到后点「清算」发 <see cref="YinYangLedgerChooseRequestDto"/>。</para>
    /// </summary>
    public sealed class YinYangLedgerOpenPushDto
    {
        public string HuntId { get; set; } = string.Empty;

        public string SealTier { get; set; } = SilhouetteHuntSealTiers.Xuan;

        /// <summary>玄/地/天 标题文案。</summary>
        public string SealTitleZh { get; set; } = "玄字密令";

        public string TitleZh { get; set; } = "阴阳双册 · 钦犯伏诛结案";

        public string SubtitleZh { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to 480 seconds. SpeedBonusQualified is sent as its own flag and is not computed
        /// from this and ElapsedSeconds inside the DTO.
        /// </summary>
        public int SpeedLimitSeconds { get; set; } = 480;

        public int ElapsedSeconds { get; set; }

        public bool SpeedBonusQualified { get; set; }

        public string SpeedBonusItemNameZh { get; set; } = "阎罗特赏赤金匣";

        public YinYangLedgerOptionDto YangOption { get; set; } = new();

        public YinYangLedgerOptionDto YinOption { get; set; } = new();
    }

    /// <summary>阴阳结算入账请求。</summary>
    public sealed class YinYangLedgerChooseRequestDto
    {
        /// <summary>
        /// These ledger DTOs have no JsonPropertyName attributes, so their wire names follow the
        /// serializer options in use.
        /// </summary>
        public string HuntId { get; set; } = string.Empty;

        /// <summary>yang | yin。</summary>
        public string Choice { get; set; } = "yang";
    }

    public sealed class YinYangLedgerChooseResponseDto
    {
        public bool Success { get; set; }

        /// <summary>
        /// Nullable, and it can stay null when Success is true.
        /// </summary>
        public string? Reason { get; set; }

        /// <summary>本次入账后是否发放速通奖励。</summary>
        public bool SpeedBonusGranted { get; set; }

        public string Choice { get; set; } = string.Empty;

        /// <summary>
        /// One line per granted reward; SummaryToastZh holds the merged text.
        /// </summary>
        public List<string> GrantedLines { get; set; } = new();

        /// <summary>合并后的 Toast 文案。</summary>
        public string SummaryToastZh { get; set; } = string.Empty;

        /// <summary>阳册累计次数。</summary>
        public long YangCount { get; set; }

        /// <summary>阴册累计次数。</summary>
        public long YinCount { get; set; }

        /// <summary>速通奖励累计获得次数。</summary>
        public long SpeedClearCount { get; set; }
    }
}
