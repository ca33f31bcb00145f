/*
 * Carries the outcome of evaluating one gem synthesis step: grades, gem counts, costs and an
 * optional error code and message that default to null.
 */
namespace Lordemex.SharedLogic.MarketSinkProcess;

public sealed record GemSynthesisEvaluationResult(
    bool IsValid,
    int MainGemTemplateId,
    string MainGemName,
    int SourceGrade,
    int TargetGrade,
    int RequiredMainGemCount,
    int RequiredSubGemCount,
    int? ConsumedSubGemTemplateId,
    int? ConsumedSubGemGrade,
    int StaminaCost,
    long SilverCost,
    string? ErrorCode = null,
    string? ErrorMessage = null);
