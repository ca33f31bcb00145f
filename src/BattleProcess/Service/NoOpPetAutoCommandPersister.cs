using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.BattleProcess.Entities;

namespace Lordemex.SharedLogic.BattleProcess.Service;

/// <summary>
/// 空操作持久化实现 · 单机 / 测试用
/// 生产环境替换为真持久化定义 (如 Entity Framework SaveChangesAsync)
/// </summary>
public sealed class NoOpPetAutoCommandPersister : IPetAutoCommandPersister
{
    /// <summary>空操作 · 仅记一条 diag 日志</summary>
    public Task PersistAutoCommandAsync(
        string authCode,
        PetAutoCommand command,
        CancellationToken ct = default)
    {
        // Does nothing but log, so persisted auto-commands never outlive the process with this
        // implementation.
        BattleDiag.V($"[NoOpPetAutoCommandPersister] skip · auth={authCode} type={command.Type} target={command.Target}");
        // Returns an already completed task, so callers awaiting it never yield.
        return Task.CompletedTask;
    }
}
