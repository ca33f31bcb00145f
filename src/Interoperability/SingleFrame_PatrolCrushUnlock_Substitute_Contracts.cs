namespace Lordemex.SharedLogic.Interoperability;

// 单帧覆盖（秒破徽章 + 委托替班）的共享纯契约模型。
// 只承载纯 record。

/// <summary>秒破徽章单条记录。</summary>
public sealed record CrushBadgeRecord(
    long AccountId,
    string GameplayId,
    int BestTurnCount,
    int CrushMaxTurns,
    DateTimeOffset UnlockedAtUtc);

/// <summary>委托替班（Proxy Dispatch）一次派遣结算契约。</summary>
public sealed record SubstituteDispatchOutcome(
    bool Success,
    string MessageZh,
    long AccountId,
    string GameplayId,
    string SubstituteRoleId,
    int PatrolTokensConsumed,
    double RewardRatio,
    int DispatchNotesGranted,
    int DispatchNoteItemTemplateId = 39016);
