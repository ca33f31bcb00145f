namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// 镖队塔侧按钮操作。
    /// gameplayId："gp.tower.digong100"（宝塔）或 "gp.trial.lianyuhuanjing"（炼狱）
    /// </summary>
    public sealed class TowerActionRequestDto
    {
        /// <summary>玩法 id（宝塔 / 炼狱）。</summary>
        public string GameplayId { get; set; } = "gp.tower.digong100";

        /// <summary>set_floor / advance / sweep / cleanup</summary>
        public string Action { get; set; } = string.Empty;

        /// <summary>set_floor 目标层（服务端再校验访问上界）</summary>
        public int TargetFloor { get; set; } = 1;
    }
}
