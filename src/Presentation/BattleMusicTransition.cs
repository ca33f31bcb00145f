namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// 可跨平台复用的战斗音乐规划结果。
/// 它只描述“要做什么 + 用哪条异步通道 + 属于哪一代请求”，
/// 不直接依赖任何具体音频后端。
/// </summary>
public readonly record struct BattleMusicTransition(
    BattleMusicActionKind Action,
    BattleMusicDispatchRoute Route,
    int Generation,
    int TargetMusicId,
    string TargetMusicEvent,
    bool? ExplicitIsAdvanced,
    bool IsAdvanced,
    int FadeMs,
    bool Loop,
    bool HasTrackTarget,
    bool CommittedImmediately);
