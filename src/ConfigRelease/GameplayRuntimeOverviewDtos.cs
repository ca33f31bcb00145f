/*
 * Immutable records carrying gameplay overview data; each overview item nests a health check
 * report, its stage cards and knob descriptors.
 */
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.ConfigRelease;

/// <summary>
/// NextStageId and LoopUntilRing default to null when omitted, so callers can build a card without
/// either.
/// </summary>
public sealed record StageCardDto(
    string StageId,
    int OrderIndex,
    string TitleZh,
    IReadOnlyList<string> BlockTypes,
    string HumanSummaryZh,
    IReadOnlyList<StageKnobCapsuleDto> KnobCapsules,
    IReadOnlyList<string> EncounterRefs,
    IReadOnlyList<string> RewardTableRefs,
    string? NextStageId = null,
    int? LoopUntilRing = null);

/// <summary>
/// Every parameter is required; DomainKey is nullable but must still be passed explicitly.
/// </summary>
public sealed record GameplayOverviewItemDto(
    string GameplayId,
    string TitleZh,
    string Category,
    string CategoryLabelZh,
    string EconomyLayer,
    int EntrySceneId,
    string EntrySceneNameZh,
    int EntryNpcId,
    string EntryNpcNameZh,
    string ImplementationStatus,
    string? DomainKey,
    string ActiveVersion,
    HealthCheckReport HealthReport,
    IReadOnlyList<StageCardDto> StageCards,
    IReadOnlyList<KnobDescriptor> Knobs);
