/*
 * Limited grant actions share one flow: the helper first checks the context counter named by
 * counter_key against max and, if it is reached, sets the capped reply and stops; otherwise the
 * action emits a side-effect intent with its grant parameters, then the helper bumps the counter
 * and sets the ok reply. Counters live in the context, so actions sharing a counter_key share one
 * limit.
 */
using System.Collections.Generic;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.DialogueProcess.Action;

/// <summary>
/// 限次发放助手：
/// 读 args.counter_key + args.max；超限则 Reply reply_capped 文案直接返回（不发）；
/// 未超限则发副作用意图 + counter+1 + Reply reply_ok。
/// 计数在 ctx 内，不归属 Action。
/// </summary>
internal static class GrantLimitHelper
{
    public static bool CheckLimit(IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx)
    {
        string counterKey = ActionArgs.GetString(args, "counter_key", "");
        int max = ActionArgs.GetInt(args, "max", 0);
        // The cap applies only when counter_key is non-empty and max is positive; with max 3, a
        // counter at 3 rejects, a counter at 2 passes, and max 0 never rejects.
        if (counterKey.Length > 0 && max > 0 && ctx.GetCounter(counterKey) >= max)
        {
            ctx.SetReply(ActionArgs.GetString(args, "reply_capped", ""));
            BattleLog.Debug($"[DialogueAction] 限次满 counter={counterKey} max={max} · 拒发");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Called only after the emit, so a rejected grant neither counts nor sets the ok reply.
    /// </summary>
    public static void AfterGrant(IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx)
    {
        string counterKey = ActionArgs.GetString(args, "counter_key", "");
        if (counterKey.Length > 0) ctx.IncCounter(counterKey);     // 无 max 时仅累计。
        ctx.SetReply(ActionArgs.GetString(args, "reply_ok", ""));
    }
}

/// <summary>grant_resource · 发放银币/仙玉（限次）。</summary>
public sealed class GrantResourceAction : IDialogueAction
{
    public string Name => "grant_resource";
    public void Execute(IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx)
    {
        // Returning before the emit means a capped grant leaves only the capped reply.
        if (!GrantLimitHelper.CheckLimit(args, ctx)) return;
        int silver = ActionArgs.GetInt(args, "silver", 0);
        int xianyu = ActionArgs.GetInt(args, "xianyu", 0);
        // Silver and xianyu both go into the intent, even when one of them is 0.
        ctx.Emit(new DialogueSideEffect("grant_resource", new Dictionary<string, object>
        {
            ["silver"] = silver, ["xianyu"] = xianyu,
        }));
        GrantLimitHelper.AfterGrant(args, ctx);
        BattleLog.Debug($"[DialogueAction.grant_resource] silver={silver} xianyu={xianyu}");
    }
}

/// <summary>grant_equipment · 发放装备（限次）。Server 执行器真入背包。</summary>
public sealed class GrantEquipmentAction : IDialogueAction
{
    public string Name => "grant_equipment";
    public void Execute(IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx)
    {
        if (!GrantLimitHelper.CheckLimit(args, ctx)) return;
        ctx.Emit(new DialogueSideEffect("grant_equipment", new Dictionary<string, object>
        {
            ["item_id"] = ActionArgs.GetInt(args, "item_id", 0),
            ["channel"] = ActionArgs.GetString(args, "channel", "掉落"),
            ["level"] = ActionArgs.GetInt(args, "level", 0),
        }));
        GrantLimitHelper.AfterGrant(args, ctx);
        // Re-reads item_id with the same default as the intent, so the logged id matches the
        // emitted one.
        BattleLog.Debug($"[DialogueAction.grant_equipment] item={ActionArgs.GetInt(args, "item_id", 0)}");
    }
}

/// <summary>grant_pet · 发放宠物（限次）。</summary>
public sealed class GrantPetAction : IDialogueAction
{
    public string Name => "grant_pet";
    public void Execute(IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx)
    {
        // Emits only model and level; counter and ok reply follow through AfterGrant.
        if (!GrantLimitHelper.CheckLimit(args, ctx)) return;
        ctx.Emit(new DialogueSideEffect("grant_pet", new Dictionary<string, object>
        {
            ["model"] = ActionArgs.GetString(args, "model", ""),
            ["level"] = ActionArgs.GetInt(args, "level", 0),
        }));
        GrantLimitHelper.AfterGrant(args, ctx);
        BattleLog.Debug($"[DialogueAction.grant_pet] model={ActionArgs.GetString(args, "model", "")}");
    }
}
