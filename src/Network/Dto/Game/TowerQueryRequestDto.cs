namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// 服务端门面：打开镖队界面（宝塔 Tab / 炼狱 Tab）。
    /// — gameplayId = "gp.tower.digong100"        → 宝塔
    /// — gameplayId = "gp.trial.lianyuhuanjing"    → 炼狱副本
    /// </summary>
    public sealed class TowerQueryRequestDto
    {
        /// <summary>玩法 id，可选。</summary>
        public string? GameplayId { get; set; }
    }
}
