namespace Lordemex.SharedLogic.ProgressionProcess;

/// <summary>
/// B11 替身外出派遣计划。
/// </summary>
public sealed record SubstituteDispatchPlan(
    bool Allowed,
    string MessageZh,
    string GameplayId,
    string SubstituteRoleId,
    int RingCount,
    int PatrolTokenTemplateId,
    int PatrolTokensRequired,
    double BaseRewardRatio,
    double B11DecayMultiplier,
    double EffectiveRewardMultiplier,
    int DispatchNoteTemplateId,
    int DispatchNotesGranted);
