namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// 交易行物资下沉模拟请求参数。
/// </summary>
public sealed record MarketSinkSimulationRequest(
    MarketSinkSimulationKind SimulationKind = MarketSinkSimulationKind.Forge100Weapons,
    int IterationCount = 100,
    int EquipLevel = 120,
    string SlotType = "武器",
    bool IsEnhancedForge = true,
    int GemTemplateId = 14022,
    int TargetGemGrade = 15,
    long AccountId = 10001);
