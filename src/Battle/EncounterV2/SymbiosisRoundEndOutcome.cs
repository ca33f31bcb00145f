namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>一轮结束后双方状态的稳态快照：交给调用方去模拟/校验“不死分支”的判定结果，确保只由纯数据驱动，不依赖正式 BattleSimulator。</summary>
public sealed record SymbiosisRoundEndOutcome(
    int RoundIndex,
    bool IsPermanentlyDefeated,
    bool DidTriggerRevive,
    int? RevivedSlotIndex,
    int UnitAHpAfter,
    int UnitBHpAfter,
    string SummaryZh
);
