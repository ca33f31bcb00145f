namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>
    /// 八卦炼器(强化试炼)单次结算的结构化观测盘.
    ///
    /// 设计准绳:
    ///   对标 <see cref="OldCoinGambleOutcome"/> / <see cref="DividendPoolDrawOutcome"/>, 作为
    ///   纯数据的 record 暴露单次炼器动作的结算轨迹: 所选卦象、抽中卦象、押注银两、
    ///   预期回报、发放物品与发放储备银两.
    /// </summary>
    public sealed record BaguaFurnaceOutcome(
        bool IsSuccess,
        string? ChosenTrigram,
        string? DrawnTrigram,
        bool IsTrigramHit,
        long SilverStaked,
        long ExpectedReturnValueSilver,
        double EffectiveReturnRatio,
        long NetSilverSunkExpected,
        string? GrantedItemId,
        string? GrantedItemName,
        int GrantedItemCount,
        long GrantedReserveSilver,
        string? ErrorReason = null);
}
