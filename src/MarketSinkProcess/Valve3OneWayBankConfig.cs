namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>
    /// 三阀3单向银库：仅允许仙玉兑银两，禁止银两反兑仙玉。
    /// </summary>
    public sealed class Valve3OneWayBankConfig
    {
        /// <summary>禁止银两反兑仙玉。</summary>
        public bool ForbidSilverToXianyuLock { get; set; } = true;

        /// <summary>1 仙玉 = 1000 银两。</summary>
        public long XianyuToSilverRate { get; set; } = 1000L;

        /// <summary>单笔最小兑换仙玉。</summary>
        public long MinExchangeXianyu { get; set; } = 1L;

        /// <summary>单笔最大兑换仙玉。</summary>
        public long MaxSingleExchangeXianyu { get; set; } = 100000L;
    }
}
