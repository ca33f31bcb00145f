/*
 * Completes the quest named by quest_id through the quest service and, only when that returns Ok,
 * records the id as a completed story quest on the context; the result is logged either way.
 */
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.QuestProcess;

namespace Lordemex.SharedLogic.DialogueProcess.Action;

public sealed class CompleteQuestAction : IDialogueAction
{
    public string Name => "complete_quest";
    public void Execute(System.Collections.Generic.IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx)
    {
        int questId = ActionArgs.GetInt(args, "quest_id");
        var r = ctx.QuestService.Complete(ctx.QuestState, questId);
        if (r == QuestOpResult.Ok) ctx.MarkQuestCompleted(questId);   // 记入“已完成剧情任务”
        BattleLog.Debug($"[DialogueAction.complete_quest] quest_id={questId} → {r}");
    }
}
