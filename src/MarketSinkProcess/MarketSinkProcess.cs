/*
 * Declares immutable data records for two results: the outcome of a critical rescue trigger, and
 * an equipped item's durability before and after a penalty.
 */
namespace Lordemex.SharedLogic.MarketSinkProcess;

public sealed record CriticalRescueTriggerResult(
    bool Triggered,
    bool WipePrevented,
    string? ContractInstanceId,
    string? HeroTemplateId,
    string? HeroNameZh,
    double AppliedStatScalingRatio,
    bool ConsumedOneTimeContract,
    bool UsedPermanentDailyCharge,
    int RemainingUsesTodayAfter,
    string SummaryZh);

public sealed record EquippedItemDurabilityInput(
    string ItemInstanceId,
    string SlotName,
    int EquipLevel,
    double CurrentDurability,
    int DurabilityMax);

/// <summary>
/// Holds previous and new values for both current and maximum durability, each with its own lost
/// amount, plus a flag for destroyed equipment.
/// </summary>
public sealed record EquippedItemDurabilityPenaltyOutcome(
    string ItemInstanceId,
    string SlotName,
    double PreviousDurability,
    double NewDurability,
    double DurabilityLost,
    int PreviousDurabilityMax,
    int NewDurabilityMax,
    int DurabilityMaxLost,
    bool IsEquipmentDestroyed);
