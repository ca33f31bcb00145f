/*
 * Records a completed synthesis for one account as a domain event with counts and costs;
 * OccurredAtUtc defaults to creation time and can be overridden through init.
 */
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.MarketSinkProcess;

public sealed record GemSynthesizedEvent(
    long AccountId,
    int MainGemTemplateId,
    int NewGemLevel,
    int ConsumedMainGemCount,
    int ConsumedSubGemCount,
    int? SubGemTemplateId,
    long SilverSpent,
    int StaminaSpent) : IDomainEvent
{
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
