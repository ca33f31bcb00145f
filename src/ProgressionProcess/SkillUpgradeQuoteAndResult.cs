/*
 * Declares two immutable positional records: one prices a skill level change and carries a
 * can-upgrade flag with a block code and reason, the other reports an outcome with the exp, silver
 * and guild contribution deducted.
 */
namespace Lordemex.SharedLogic.ProgressionProcess;

public sealed record SkillUpgradeQuote(
    string SkillId,
    string NameZh,
    SkillTrackKind Track,
    int CurrentLevel,
    int TargetLevel,
    bool IsMentorUnlocked,
    int CurrentProficiency,
    int RequiredProficiency,
    double AppliedSharedCostMultiplier,
    long SingleCharacterBaseSilverCost,
    long RequiredExpCost,
    long RequiredSilverCost,
    int RequiredGuildContribCost,
    bool CanUpgrade,
    string BlockErrorCode,
    string BlockReasonZh);

/// <summary>
/// As a record, equality compares every field, including MessageZh and the double multiplier.
/// </summary>
public sealed record SkillUpgradeExecutionResult(
    bool Succeeded,
    string ErrorCode,
    string MessageZh,
    string SkillId,
    SkillTrackKind Track,
    long AccountId,
    long CharacterId,
    int PreviousLevel,
    int NewLevel,
    int CurrentProficiency,
    long DeductedExp,
    long DeductedSilver,
    int DeductedGuildContrib,
    double AppliedSharedCostMultiplier);
