/*
 * Full state for the rescue and dispatch panel. It holds the active tab, the player's level and
 * currency texts, the active contract and its remaining uses, and the wipe penalty policy. It also
 * holds patrol token and note counts, plus lists of contract offers, substitute partners, sweep
 * targets and recent dispatches. Every list starts empty and every text has a non-null default.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>救援豪杰 + 派遣办差四页签界面推送。</summary>
    public sealed class RescueDispatchStatePushDto
    {
        public bool AutoOpenPanel { get; set; }

        /// <summary>0 救援豪杰 1 巡查赎众 2 行商巡京 3 办差札记。</summary>
        public int ActiveTab { get; set; }

        public int PlayerLevel { get; set; }

        public string PlayerSilverTextZh { get; set; } = string.Empty;

        public string PlayerXianyuTextZh { get; set; } = string.Empty;

        /// <summary>
        /// The default hero name and detail texts describe having no contract, so they need
        /// replacing only when a contract is active.
        /// </summary>
        public string ActiveContractHeroNameZh { get; set; } = "未配置救援豪杰契约";

        public string ActiveContractDetailZh { get; set; } =
            "未挂载契约：30级后无契约 PvE 团灭将扣损银两、经验及 2%~5% 穿戴耐久。";

        public bool HasActiveContract { get; set; }

        public int ActiveContractRemainingUses { get; set; }

        public bool IsBeginnerExempt { get; set; }

        /// <summary>
        /// Defaults to 30, the same level the default contract detail text names for the wipe
        /// penalty.
        /// </summary>
        public int WipePenaltyMinLevel { get; set; } = 30;

        public string WipePolicyBannerZh { get; set; } = string.Empty;

        public string LastWipeOrRescueNoticeZh { get; set; } = string.Empty;

        public string DispatchPolicyBannerZh { get; set; } =
            "主力≤3回合通关日常副本点亮【三星碾压徽章】，即可消耗巡查令派遣闲置替补伙伴领奖并产【办差札记】（高难与团本锁死禁扫荡）。";

        /// <summary>巡查令牌数。</summary>
        public int PatrolTokenCount { get; set; }

        public int DispatchNoteCount { get; set; }

        public List<RescueContractOfferDto> ContractOffers { get; set; } = new List<RescueContractOfferDto>();

        public List<SubstitutePartnerOptionDto> SubstitutePartners { get; set; } = new List<SubstitutePartnerOptionDto>();

        public List<SweepGameplayTargetDto> SweepTargets { get; set; } = new List<SweepGameplayTargetDto>();

        public List<DispatchHistoryRowDto> RecentDispatches { get; set; } = new List<DispatchHistoryRowDto>();
    }
}
