/*
 * Registers the action's own name and its args as a side-effect intent on the context instead of
 * changing state, so one class serves any named effect.
 */
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.DialogueProcess.Action;

/// <summary>
/// 通用副作用占位 Action（装备/宠物/资源发放等）。不直接改状态——登记一条副作用意图
/// （<see cref="DialogueSideEffect"/>），由 Server 权威执行器真发放。
/// 这样禁止双端改同一状态，保持纯逻辑、确定、可测。
/// </summary>
public sealed class EmitEffectAction : IDialogueAction
{
    public string Name { get; }
    public EmitEffectAction(string name) => Name = name;
    public void Execute(System.Collections.Generic.IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx)
    {
        // Null args become an empty dictionary, so the emitted effect never carries null Args.
        ctx.Emit(new DialogueSideEffect(Name, args ?? new System.Collections.Generic.Dictionary<string, object>()));
        BattleLog.Debug($"[DialogueAction.{Name}] Emit 副作用意图(Server 执行)");
    }
}
