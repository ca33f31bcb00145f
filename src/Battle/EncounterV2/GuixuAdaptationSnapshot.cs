namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>鬼墟适应状态的稳态快照：用于集成层/UI 直接展示补偿倍率，并独立于正式 UnitRuntime 可变结构，便于按算法层纯函数测试。</summary>
public sealed record GuixuAdaptationSnapshot(
    int SlotIndex,
    GuixuAdaptationState State,
    double PhysDamageTakenMultiplier,
    double MagDamageTakenMultiplier,
    string SummaryZh
);
