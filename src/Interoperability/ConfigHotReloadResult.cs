using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 配置热更新结果 DTO
/// 以领域为粒度：Shop / Gameplay / Activity 独立 Reload，无需重启服务
/// </summary>
public sealed record ConfigHotReloadResult(
    bool Success,
    string DomainKey,
    string PreviousVersion,
    string ActiveVersion,
    string OperatorName,
    DateTimeOffset AppliedAtUtc,
    string? ErrorMessage = null);
