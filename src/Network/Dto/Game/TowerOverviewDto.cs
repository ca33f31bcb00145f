/*
 * Summary of one tower or trial mode for the panel. It covers floor progress and selection, elite
 * floor spacing and the daily advance limit. It also covers optional rollback, weekly settlement
 * with a capped pool and the sweep policy. It ends with affixes for the selected floor and the
 * per-floor nodes.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>镖队主页 / 塔 Tab 塔态摘要（炼狱与宝塔并列数据契约 → TowerStatePushDto）。</summary>
    public sealed class TowerOverviewDto
    {
        /// <summary>玩法 id：宝塔 → gp.tower.digong100；炼狱副本 → gp.trial.lianyuhuanjing。</summary>
        public string GameplayId { get; set; } = string.Empty;

        public string TitleZh { get; set; } = string.Empty;

        /// <summary>NPC 城市作战入口摘要。</summary>
        public string NpcLocationZh { get; set; } = string.Empty;

        /// <summary>玩法规则摘要（层数、精英层间隔、词条等）。</summary>
        public string ModeRuleSummaryZh { get; set; } = string.Empty;

        public int CurrentFloor { get; set; } = 1;

        public int MaxFloor { get; set; } = 100;

        public int SelectedFloor { get; set; } = 1;

        /// <summary>
        /// The defaults of 5 here and for NextEliteFloor agree: starting from CurrentFloor 1, the
        /// first floor reached by a step of 5 is floor 5.
        /// </summary>
        public int EliteFloorStep { get; set; } = 5;

        public int NextEliteFloor { get; set; } = 5;

        /// <summary>当前选中层描写摘要（镖队界面与塔内浮窗）。</summary>
        public string SelectedFloorAiDescZh { get; set; } = string.Empty;

        public int HighestClearedFloor { get; set; }

        public bool IsSelectedFloorElite { get; set; }

        /// <summary>自然日已推进层数。</summary>
        public int DailyAdvanceUsed { get; set; }

        /// <summary>
        /// The default cap is 20, so with DailyAdvanceUsed at 20 the cap is fully reached for that
        /// day.
        /// </summary>
        public int DailyAdvanceCap { get; set; } = 20;

        public bool SupportsRollback { get; set; }

        public int RollbackFloors { get; set; } = 10;

        public bool CanRollbackToday { get; set; }

        public List<TowerAffixPreviewDto> SelectedFloorAffixes { get; set; } = new List<TowerAffixPreviewDto>();

        public bool SupportsWeeklySettle { get; set; }

        public bool CanWeeklySettle { get; set; }

        public long WeeklyXianyuEstimate { get; set; }

        /// <summary>
        /// The pool figures are long; with the default cap of 50000, an issued amount of 12000
        /// leaves 38000 below the cap.
        /// </summary>
        public long WeeklyPoolCap { get; set; } = 50000L;

        public long WeeklyPoolIssued { get; set; }

        /// <summary>若已开放扫荡，须在镖队界面显式展示说明。</summary>
        public string SweepPolicyDescZh { get; set; } = string.Empty;

        public bool SweepAllowed { get; set; }

        public List<TowerFloorNodeDto> FloorNodes { get; set; } = new List<TowerFloorNodeDto>();
    }
}
