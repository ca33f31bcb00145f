namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>
    /// 神兽图鉴晋升观测盘. 对标 <see cref="BaguaFurnaceOutcome"/>:
    /// 纯数据记录, 描述技能槽上限的变化与消耗.
    /// </summary>
    public sealed record GodBeastCodexExpandOutcome(
        bool   IsSuccess,
        int    PreviousSkillSlotCap,
        int    NewSkillSlotCap,
        int    CodexConsumed,
        long   ReserveSilverCost,
        string? ErrorReason = null);
}
