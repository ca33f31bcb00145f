/*
 * Accepts the quest named by quest_id through the quest service, passing the quest state, the
 * context's condition context and current unix seconds, and only logs the returned result.
 */
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.DialogueProcess.Action;

public sealed class StartQuestAction : IDialogueAction
{
    public string Name => "start_quest";
    public void Execute(System.Collections.Generic.IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx)
    {
        int questId = ActionArgs.GetInt(args, "quest_id");
        var r = ctx.QuestService.Accept(ctx.QuestState, questId, ctx.Condition, ctx.NowUnix);
        BattleLog.Debug($"[DialogueAction.start_quest] quest_id={questId} → {r}");
    }
}
