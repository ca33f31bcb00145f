/*
 * A snapshot of the player's extraction run that the client HUD reads: run id, freeze and extract
 * flags, alert level, counts, staged loot and a countdown. Every property has an explicit
 * snake_case JSON name. The defaults describe a run that has not been entered yet: status 未进入, 480
 * of 480 seconds left, 12 loot slots and the stealth-safe noise text. The server therefore only
 * needs to overwrite the fields that apply.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// 撤离大厅 HUD 状态：供客户端显示警戒度、剩余时间、撤离点与暂存掉落。
    /// </summary>
    public sealed class ExtractionHudStateDto
    {
        /// <summary>
        /// Reports whether the request that produced this snapshot succeeded; it is separate from
        /// HasActiveRun.
        /// </summary>
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        /// <summary>当前角色是否有进行中的撤离局。</summary>
        [JsonPropertyName("has_active_run")]
        public bool HasActiveRun { get; set; }

        /// <summary>
        /// Unsigned 64-bit id, so JSON readers on the client must hold values above the signed long
        /// range.
        /// </summary>
        [JsonPropertyName("run_id")]
        public ulong RunId { get; set; }

        /// <summary>是否已冻结（等待撤离）。</summary>
        [JsonPropertyName("is_frozen")]
        public bool IsFrozen { get; set; }

        /// <summary>当前警戒度百分比。</summary>
        [JsonPropertyName("noise_alert_pct")]
        public int NoiseAlertPct { get; set; }

        /// <summary>未开封宝箱数量。</summary>
        [JsonPropertyName("unopened_chests_count")]
        public int UnopenedChestsCount { get; set; }

        /// <summary>剩余追兵 / 守卫数。</summary>
        [JsonPropertyName("active_patrols_count")]
        public int ActivePatrolsCount { get; set; }

        /// <summary>暂存区未入囊的掉落件数。</summary>
        [JsonPropertyName("pending_loot_count")]
        public int PendingLootCount { get; set; }

        /// <summary>当前是否可以撤离。</summary>
        [JsonPropertyName("can_extract")]
        public bool CanExtract { get; set; }

        /// <summary>
        /// Starts empty and is never null after construction. PendingLootCount is a separate field
        /// and is not computed from this list's length.
        /// </summary>
        [JsonPropertyName("temp_loot_items")]
        public List<ExtractionTempLootSlotDto> TempLootItems { get; set; } = new();

        /// <summary>秘境品阶中文（默认荒冢秘境）。</summary>
        [JsonPropertyName("tier_label_zh")]
        public string TierLabelZh { get; set; } = "荒冢秘境";

        /// <summary>秘境状态中文（默认「未进入」）。</summary>
        [JsonPropertyName("status_zh")]
        public string StatusZh { get; set; } = "未进入";

        /// <summary>剩余倒计时（秒）。</summary>
        [JsonPropertyName("remaining_seconds")]
        public int RemainingSeconds { get; set; } = 480;

        /// <summary>总探索时限（秒）。</summary>
        [JsonPropertyName("total_seconds")]
        public int TotalSeconds { get; set; } = 480;

        /// <summary>噪音状态中文（例如「潜行安全」）。</summary>
        [JsonPropertyName("noise_status_zh")]
        public string NoiseStatusZh { get; set; } = "潜行安全";

        /// <summary>最近撤离锚点名称。</summary>
        [JsonPropertyName("nearest_portal_name_zh")]
        public string NearestPortalNameZh { get; set; } = "乾元撤离法阵";

        /// <summary>暂存栏位上限（客户端展示 x/12）。</summary>
        [JsonPropertyName("max_loot_slots")]
        public int MaxLootSlots { get; set; } = 12;

        /// <summary>
        /// Empty by default; it carries free-form Chinese text for the HUD.
        /// </summary>
        [JsonPropertyName("message_zh")]
        public string MessageZh { get; set; } = string.Empty;
    }
}
