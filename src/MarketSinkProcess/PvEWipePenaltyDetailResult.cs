using System.Collections.Generic;

namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// 团灭后生存惩罚的<b>可展示细账</b>：豁免、经验与银币扣除、耐久损失与装备销毁。
/// </summary>
public sealed record PvEWipePenaltyDetailResult(
    bool IsExempt,
    string? ExemptReason,
    int PlayerLevel,
    int EnableWipePenaltyAboveLv,
    long ExpDeducted,
    long SilverDeducted,
    double AppliedDurabilityLossRatio,
    IReadOnlyList<EquippedItemDurabilityPenaltyOutcome> EquippedOutcomes,
    bool DestroyedAnyEquipment,
    string SummaryZh);
