/*
 * Drives NPC conversations over a DialogueCatalog and an ActionRegistry without keeping per-player
 * state; each call receives the player's condition context. Open picks the first node whose
 * condition holds and returns a view of it. Choose re-finds the node and option by id, re-checks
 * the option condition, runs its actions in order, then follows goto to a new view or closes.
 * BuildView and Choose both filter with ConditionEvaluator, so the options a client is shown and
 * the options it may pick follow the same rule.
 */
using System;
using System.Collections.Generic;
using Lordemex.SharedLogic.Conditions;
using Lordemex.SharedLogic.DialogueProcess.Action;
using Lordemex.SharedLogic.DialogueProcess.Data;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.DialogueProcess;

/// <summary>
/// NPC 对话中枢（无状态入口编排）。
/// <para>Open：按条件选起点节点并组装视图；Choose：服务端再校选项条件 → 按序执行动作 → 跳转下一节点或关框。</para>
/// </summary>
public sealed class DialogueService
{
    private readonly DialogueCatalog _catalog;
    private readonly ActionRegistry _actions;

    public DialogueService(DialogueCatalog catalog, ActionRegistry actions)
    {
        _catalog = catalog;
        _actions = actions;
    }

    /// <summary>
    /// 接 NPC 起对话：按条件找起点节点 → 选 text_key → 组装视图。
    /// </summary>
    /// <returns>视图(无可用起点/无对话定义返 null → 调用方按 fail 兜底,不空白卡死)。</returns>
    public DialogueView? Open(string npcKey, IConditionContext cond)
    {
        var def = _catalog.TryGet(npcKey);
        if (def == null)
        {
            BattleLog.Debug($"[DialogueService] Open · npc_key={npcKey} 无对话定义");
            return null;
        }

        // Node order in the definition is the priority. For example, a quest node listed before a
        // plain greeting node wins whenever its condition holds.
        var node = SelectNode(def, cond);
        if (node == null)
        {
            BattleLog.Warn($"[DialogueService] Open · npc_key={npcKey} 无满足 condition 的 node");
            return null;
        }

        BattleLog.Debug($"[DialogueService] Open · npc_key={npcKey} → node={node.Id}");
        return BuildView(def, node, cond);
    }

    /// <summary>玩家点选项。
    /// 先服务端再校 condition 防伪造；多动作按序执行；goto 为空=关框，否则进下一节点。
    /// </summary>
    public DialogueChooseOutcome Choose(string npcKey, string nodeId, string optionId,
        IConditionContext cond, IDialogueActionContext act)
    {
        var def = _catalog.TryGet(npcKey);
        if (def == null) { BattleLog.Warn($"[DialogueService] Choose · npc_key={npcKey} 无对话定义 · 关框"); return DialogueChooseOutcome.Close(); }
        // nodeId comes from the client and is looked up directly, without checking the node's own
        // condition; only the chosen option's condition is re-evaluated below.
        var node = FindNode(def, nodeId);
        if (node == null) { BattleLog.Warn($"[DialogueService] Choose · node={nodeId} 不存在 · 关框"); return DialogueChooseOutcome.Close(); }

        DialogueOption? opt = null;
        // If two options share an id, the first one in list order is used.
        if (node.Options != null) foreach (var o in node.Options) { if (o.Id == optionId) { opt = o; break; } }
        if (opt == null) { BattleLog.Warn($"[DialogueService] Choose · option={optionId}@{nodeId} 不存在 · 关框"); return DialogueChooseOutcome.Close(); }

        // 服务端再校 condition(防客户端伪造 option 绕过 gating)
        if (!ConditionEvaluator.Evaluate(opt.Condition, cond))
        {
            BattleLog.Warn($"[DialogueService] Choose · option={optionId} condition 不满足(疑伪造)· 关框");
            return DialogueChooseOutcome.Close();
        }

        // 动作(多动作按序;未注册动作名 warn 跳,不崩)
        if (opt.Actions != null)
        {
            // Actions run before goto is resolved, so their effects stay applied even when the
            // target node is missing or fails its condition and the dialogue closes. An exception
            // from a handler is not caught here; it ends the loop and leaves Choose.
            foreach (var a in opt.Actions)
            {
                if (string.IsNullOrEmpty(a.Action)) continue;
                var handler = _actions.TryGet(a.Action);
                if (handler == null) { BattleLog.Warn($"[DialogueService] Choose · action={a.Action} 未注册 · 跳(检查 ActionRegistry)"); continue; }
                BattleLog.Debug($"[DialogueService] Choose · 执行 action={a.Action} @ {npcKey}/{nodeId}/{optionId}");
                handler.Execute(a.Args, act);
            }
        }

        // goto 解析到目标 node + 再校其 condition;不存在或不满足则关框
        if (!string.IsNullOrEmpty(opt.Goto))
        {
            var target = FindNode(def, opt.Goto);
            if (target == null) { BattleLog.Warn($"[DialogueService] Choose · goto={opt.Goto} 不存在 · 关框"); return DialogueChooseOutcome.Close(); }
            // The target is evaluated against the same cond that was passed in, after all actions
            // have run.
            if (!ConditionEvaluator.Evaluate(target.Condition, cond))
            {
                BattleLog.Debug($"[DialogueService] Choose · goto={opt.Goto} condition 当前不满足 · 关框");
                return DialogueChooseOutcome.Close();
            }
            return DialogueChooseOutcome.Goto(BuildView(def, target, cond));
        }
        // An option with a null or empty goto closes the dialogue after its actions.
        return DialogueChooseOutcome.Close();
    }

    private static DialogueNode? SelectNode(DialogueDefinition def, IConditionContext cond)
    {
        // 按 nodes 顺序返第一个 condition 满足的;缺失 condition 恒真(常规对话)。
        foreach (var n in def.Nodes)
            if (ConditionEvaluator.Evaluate(n.Condition, cond)) return n;
        return null;
    }

    private static DialogueNode? FindNode(DialogueDefinition def, string nodeId)
    {
        foreach (var n in def.Nodes) { if (n.Id == nodeId) return n; }
        return null;
    }

    private static DialogueView BuildView(DialogueDefinition def, DialogueNode node, IConditionContext cond)
    {
        // Options whose condition fails are dropped. If all of them fail, the view is still
        // returned, with an empty Options list.
        var opts = new List<DialogueOptionView>();
        if (node.Options != null)
            foreach (var o in node.Options)
                if (ConditionEvaluator.Evaluate(o.Condition, cond))
                    opts.Add(new DialogueOptionView { Id = o.Id, TextKey = o.TextKey, Highlight = o.Highlight });

        return new DialogueView
        {
            NpcKey = def.NpcKey,
            Model = def.Model,
            NameKey = def.NameKey,
            NodeId = node.Id,
            TextKey = node.PickTextKey(),
            Options = opts,
        };
    }
}
