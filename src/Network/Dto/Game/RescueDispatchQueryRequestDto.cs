namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// 打开救援豪杰派遣页签。
    /// </summary>
    public sealed class RescueDispatchQueryRequestDto
    {
        /// <summary>0 救援豪杰 1 巡查赎众 2 行商巡京 3 办差札记</summary>
        public int InitialTab { get; set; }
    }
}
