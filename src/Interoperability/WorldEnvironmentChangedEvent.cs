/*
 * Immutable domain event carrying a world environment change: ShichenIndex, a night flag and a
 * weather code.
 */
using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 游戏世界环境状态发生转变时（如昼夜交替）由时间/环境系统发布。
/// 记忆模块可订阅此事件进行夜间检测等机制。
/// </summary>
public sealed record WorldEnvironmentChangedEvent(
    int ShichenIndex,
    bool IsNight,
    int WeatherCode
) : IDomainEvent
{
    /// <summary>
    /// Stamped with UTC time at construction unless an object initializer supplies another value.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
