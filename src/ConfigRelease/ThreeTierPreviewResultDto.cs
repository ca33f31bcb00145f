namespace Lordemex.SharedLogic.ConfigRelease;

/// <summary>
/// 三槽预览结果
/// </summary>
public sealed record ThreeTierPreviewResultDto(
    string GameplayId,
    int PreviewLevel,
    int PreviewStar,
    IReadOnlyList<EncounterUnitPreviewDto> EncounterUnits,
    int DryRunSampleCount,
    double BoundItemRatioPct,
    IReadOnlyDictionary<string, int> DropDistribution,
    IReadOnlyList<Lordemex.SharedLogic.Interoperability.GeneratedEntityPreview> SampledEntities,
    IReadOnlyList<DailyMintComparisonDto> MintComparisons);
