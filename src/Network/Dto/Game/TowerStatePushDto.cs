/*
 * Tower panel state: the active gameplay tab, whether the panel opens on its own, a status
 * message, and one overview per tower mode, with the list starting empty.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class TowerStatePushDto
    {
        /// <summary>
        /// 当前镖队玩法页签对应的 gameplayId：
        /// — 宝塔 "gp.tower.digong100"
        /// — 炼狱 "gp.trial.lianyuhuanjing"
        /// </summary>
        public string ActiveGameplayId { get; set; } = "gp.tower.digong100";

        /// <summary>是否自动展开镖队面板。</summary>
        public bool AutoOpenPanel { get; set; }

        public List<TowerOverviewDto> Towers { get; set; } = new List<TowerOverviewDto>();

        public string StatusMessageZh { get; set; } = string.Empty;
    }
}
