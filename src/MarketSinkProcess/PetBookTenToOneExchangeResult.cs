/*
 * Immutable exchange outcome carrying validity, books consumed, granted template and target skill,
 * with error fields defaulting to null.
 */
namespace Lordemex.SharedLogic.MarketSinkProcess
{
    public sealed record PetBookTenToOneExchangeResult(
        bool IsValid,
        int ConsumedScrapBookCount,
        int GrantedHighBookTemplateId,
        string? TargetHighSkillName,
        string? ErrorCode = null,
        string? ErrorMessage = null);
}
