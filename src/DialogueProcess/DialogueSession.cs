using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.DialogueProcess;

/// <summary>
/// 客户端对话会话态(对话框打开期间跨请求维持)。<para/>
///  - IsActive:Dialog 是否开着<para/>
///  - CurrentNpcKey:谁开的 Dialog(null=关)<para/>
///  - CurrentNodeId:当前对话节点<para/>
///  - Close():正常关闭<para/>
///  - Interrupt(reason):强制关框;与 Close 语义一致(关框),额外记录原因供诊断。<para/>
/// </summary>
public sealed class DialogueSession
{
    /// <summary>Dialog 是否开着</summary>
    public bool IsActive { get; private set; }

    /// <summary>谁开的 Dialog(npc_key);null=关</summary>
    public string? CurrentNpcKey { get; private set; }

    /// <summary>当前对话节点 id</summary>
    public string? CurrentNodeId { get; private set; }

    /// <summary>
    /// 进入某节点(开 Dialog 设初始 / 选项后节点推进)。
    /// 设 IsActive + CurrentNpcKey/CurrentNodeId,记诊断。
    /// </summary>
    public void EnterNode(string npcKey, string nodeId)
    {
        // Entering a node while another dialogue is open simply overwrites it; no Close is logged
        // for the earlier one.
        IsActive = true;
        CurrentNpcKey = npcKey;
        CurrentNodeId = nodeId;
        BattleLog.Debug($"[DialogueSession] EnterNode · {npcKey}/{nodeId}");
    }

    /// <summary>
    /// 正常关闭(点 Close 按钮 / 超范围 / 条件失效等)。
    /// </summary>
    public void Close()
    {
        BattleLog.Debug($"[DialogueSession] Close · was {CurrentNpcKey}/{CurrentNodeId}");
        Reset();
    }

    /// <summary>
    /// 强制关框(断联 / 重连 / 传送 / 进入战斗等)。
    /// 未开着时不做任何事;否则记诊断后关框。
    /// </summary>
    /// <param name="reason">强制关因(诊断用):如 teleport/battle-start 等;不影响行为</param>
    public void Interrupt(string reason)
    {
        // Interrupt on a closed session is silent, whereas Close always logs even when nothing was
        // open.
        if (!IsActive) return;
        BattleLog.Debug($"[DialogueSession] Interrupt · {CurrentNpcKey}/{CurrentNodeId} · reason={reason}");
        Reset();
    }

    /// <summary>当前态是否匹配 (npcKey, nodeId) —— 选项响应/状态校验用。</summary>
    public bool Matches(string npcKey, string nodeId)
        => IsActive && CurrentNpcKey == npcKey && CurrentNodeId == nodeId;

    private void Reset()
    {
        IsActive = false;
        CurrentNpcKey = null;
        CurrentNodeId = null;
    }
}
