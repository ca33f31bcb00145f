/*
 * Immutable record with value equality that holds one loan grant outcome; the error code and
 * message default to null.
 */
namespace Lordemex.SharedLogic.MarketSinkProcess;

public sealed record LoanGrantEvaluationResult(
    bool IsAllowed,
    bool GrantedTier1,
    bool GrantedTier2,
    long GrantedSilverAmount,
    long NewTotalPrincipalSilver,
    string SourceId,
    string? ErrorCode = null,
    string? ErrorMessage = null);
