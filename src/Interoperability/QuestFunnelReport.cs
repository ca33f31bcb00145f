using System.Collections.Generic;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 预设剧本漏斗分析结果（v4.11.0 新增）。
/// 运维查看"哪一关是流失热点 / 平均完成耗时 / 哪个选项标签最受欢迎"。
/// </summary>
/// <param name="QuestKey">预设剧本键。</param>
/// <param name="AcceptedAccounts">接取账号总数（去重）。</param>
/// <param name="CompletedAccounts">完成账号数。</param>
/// <param name="AbandonedAccounts">主动放弃账号数。</param>
/// <param name="FailedAccounts">失败账号数（任一步骤失败）。</param>
/// <param name="ExpiredAccounts">超时未完成账号数。</param>
/// <param name="CompletionRate">完成率（0-1）。</param>
/// <param name="AvgTotalDurationSec">平均总完成秒数。</param>
/// <param name="P90TotalDurationSec">90 分位总完成秒数。</param>
/// <param name="MailFallbackGrantCount">走 §6.3 mail.send 二次补偿发放的账号数。</param>
/// <param name="Stages">每关流失曲线（StageOrder ASC）。</param>
/// <param name="ChoiceTagDistribution">选项标签出现频次。</param>
/// <param name="P50TotalDurationSec">中位数总耗时（P50 SLO）。</param>
/// <param name="AbandonHotspotStageId">流失最高关卡序号（0 = 无流失）。</param>
/// <param name="AbandonHotspotCount">流失最高关流失人数。</param>
public sealed record QuestFunnelReport(
    string QuestKey,
    int AcceptedAccounts,
    int CompletedAccounts,
    int AbandonedAccounts,
    int FailedAccounts,
    int ExpiredAccounts,
    double CompletionRate,
    double AvgTotalDurationSec,
    double P90TotalDurationSec,
    int MailFallbackGrantCount,
    IReadOnlyList<QuestFunnelStageStats> Stages,
    IReadOnlyDictionary<string, int> ChoiceTagDistribution,
    double P50TotalDurationSec = 0,
    int AbandonHotspotStageId = 0,
    int AbandonHotspotCount = 0);
