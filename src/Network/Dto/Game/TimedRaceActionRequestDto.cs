namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>启动或停止闯关计时。</summary>
    public sealed class TimedRaceActionRequestDto
    {
        /// <summary>gp.event.menpai_chuangguan。</summary>
        public string GameplayId { get; set; } = "gp.event.menpai_chuangguan";

        /// <summary>Start 或 Stop。</summary>
        public string Action { get; set; } = string.Empty;
    }
}
