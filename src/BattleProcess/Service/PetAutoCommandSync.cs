using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.BattleProcess.Entities;

namespace Lordemex.SharedLogic.BattleProcess.Service;

/// <summary>
/// 自动指令变更同步服务
/// </summary>
public sealed class PetAutoCommandSync
{
    private readonly IPetAutoCommandPersister _persister;

    /// <summary>构造 · persister 为 null 时回退到 NoOp 实现</summary>
    public PetAutoCommandSync(IPetAutoCommandPersister? persister = null)
    {
        // Callers that pass no persister still get a working instance, but nothing is stored.
        _persister = persister ?? new NoOpPetAutoCommandPersister();
    }

    /// <summary>
    /// 同步自动指令 · 整体替换召唤兽的 PetAutoCommand 记录
    /// </summary>
    public void Sync(BattlePet pet, PetAutoCommand newCmd)
    {
        // Both checks run before the assignment, so a null argument leaves the pet's previous
        // command untouched.
        ArgumentNullException.ThrowIfNull(pet);
        ArgumentNullException.ThrowIfNull(newCmd);

        // 整体替换记录
        pet.AutoCommand = newCmd;

        // Logs the new command only after the replacement has succeeded.
        BattleDiag.V($"[PetAutoCommandSync] pet={pet.AuthCode} · cmd type={newCmd.Type} target={newCmd.Target}");
    }

    /// <summary>
    /// 同步 + 持久化 · 后续读取得到最新值
    /// </summary>
    public async Task SyncAndPersistAsync(
        BattlePet pet,
        PetAutoCommand newCmd,
        CancellationToken ct = default)
    {
        // commit 先 sync 进战斗内存
        Sync(pet, newCmd);

        // 交给 persister 持久化
        await _persister.PersistAutoCommandAsync(pet.AuthCode, newCmd, ct);

        // Reached only when the persister completed without throwing.
        BattleDiag.V("[PetAutoCommandSync] persist done · auth=" + pet.AuthCode);
    }
}
