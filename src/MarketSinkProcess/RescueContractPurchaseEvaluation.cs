/*
 * Carries the outcome of a rescue contract purchase check as one immutable value record.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>
    /// ErrorCode and ErrorMessage default to null, so callers may leave them out when building a
    /// result.
    /// </summary>
    public sealed record RescueContractPurchaseEvaluation(
        bool IsAllowed,
        string ContractDefId,
        string HeroTemplateId,
        string HeroNameZh,
        string CurrencyKey,
        long CostAmount,
        double StatScalingRatio,
        bool IsPermanentCollection,
        int DailyUsesCap,
        string SinkId,
        string? ErrorCode = null,
        string? ErrorMessage = null);
}
