namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// "真·通关"事件(玩法联动补齐)。
///
/// 原本"通关"事件只有多人(WorldBoss/CoopRaid)一条链路联动,单人 ContentFlow 通关
/// 没有任何派发。GM 直接调 GameplayAchievement/Pass 接口才能完成成就或赛季推进——
/// 真实玩家没办法经过副本-通关这条真实链路。本事件弥补了这层缺口:
///
/// - 发布者:FlowService.CompleteInternalAsync,当 outcome=FirstClear/Win/Pass 时发布;
/// - 订阅者:GameplayService.ContentFlowCompletedHandler,按 FlowId/Outcome 入账
///   成就条件 + 赛季通行证进度;
/// - 载荷中的 Outcome 是 ContentFlowOutcome 的字符串形式,订阅方按需 parse;
/// - GameplayRunId 是 DispatchContentGameplayEvent 推进出来的玩法会话 Id(若链路存在),
///   便于运营侧按 runId 追溯"这条 runId 推出了哪个 flow run、flow run 又闭环到了哪个玩法会话"。
/// </summary>
public sealed record ContentFlowCompletedEvent(
    string FlowRunId,
    string FlowId,
    long AccountId,
    string Outcome,
    IReadOnlyDictionary<string, string>? Outputs = null,
    string? GameplayRunId = null) : IDomainEvent
{
    /// <summary>
    /// Defaults to construction time in UTC. Outcome stays a string, so a subscriber parsing it
    /// must tolerate values it does not recognise, and Outputs and GameplayRunId may be null.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
