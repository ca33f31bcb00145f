/*
 * Immutable record holding one repayment outcome, split into principal and interest parts, plus a
 * tax cut ratio; the error fields default to null.
 */
namespace Lordemex.SharedLogic.MarketSinkProcess;

public sealed record LoanRepaymentEvaluationResult(
    bool IsAllowed,
    long PrincipalRepaid,
    long InterestRepaid,
    long TotalRepaymentSilver,
    bool UnlockedFinancialLiteracy,
    string FinancialLiteracyFactKey,
    double TaxCutRatio,
    string? ErrorCode = null,
    string? ErrorMessage = null);
