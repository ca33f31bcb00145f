/*
 * Maps action names to IDialogueAction handlers so that DialogueService.Choose can look up each
 * option action by name. CreateDefault builds the standard table from quest, flag and grant
 * handlers, one EmitEffectAction per listed client-side effect id, and NoOpAction entries for
 * close and next.
 */
using System;
using System.Collections.Generic;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.DialogueProcess.Action;

/// <summary>对话动作注册表（DialogueService.Choose 查表执行）。</summary>
public sealed class ActionRegistry
{
    private readonly Dictionary<string, IDialogueAction> _actions = new();

    /// <summary>
    /// Registering a name that is already present replaces the earlier handler, so the last
    /// registration wins and Count counts distinct names only.
    /// </summary>
    public void Register(IDialogueAction action) => _actions[action.Name] = action;

    public IDialogueAction? TryGet(string name) =>
        _actions.TryGetValue(name, out var a) ? a : null;

    public bool Contains(string name) => _actions.ContainsKey(name);

    public int Count => _actions.Count;

    /// <summary>
    /// 默认注册表：任务/标记/发放类动作 + 一组交由客户端处理的效果动作(EmitEffectAction) + 无副作用动作。
    /// </summary>
    public static ActionRegistry CreateDefault()
    {
        var r = new ActionRegistry();
        r.Register(new StartQuestAction());
        r.Register(new AdvanceQuestAction());
        r.Register(new CompleteQuestAction());
        r.Register(new CancelQuestAction());
        r.Register(new SetFlagAction());
        r.Register(new GrantResourceAction());
        r.Register(new GrantEquipmentAction());
        r.Register(new GrantPetAction());

        // 交由客户端处理的效果动作
        foreach (var cid in new[] {
            "grant_pack", "grant_item", "open_shop", "open_reincarnation_vault", "open_panel",
            "open_storage", "quote_storage_expand", "expand_storage", "teleport", "school_teleport",
            "submit_item", "兑换神兽蛋", "house_action"
        })
          { r.Register(new EmitEffectAction(cid)); }

        // 无副作用动作
        r.Register(new NoOpAction("close"));
        r.Register(new NoOpAction("next"));
        // Count can be lower than the number of Register calls above if two handlers report the
        // same Name.
        BattleLog.Info($"[ActionRegistry] CreateDefault · 注册 {r.Count} 内置动作");
        return r;
    }
}
