/*
 * Reads quest_id from the args and cancels that quest through the context's quest service and
 * quest state; nothing is checked afterwards, only the id is logged.
 */
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.DialogueProcess.Action;

public sealed class CancelQuestAction : IDialogueAction
{
    public string Name => "cancel_quest";
    public void Execute(System.Collections.Generic.IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx)
    {
        int questId = ActionArgs.GetInt(args, "quest_id");
        ctx.QuestService.Cancel(ctx.QuestState, questId);
        BattleLog.Debug($"[DialogueAction.cancel_quest] quest_id={questId}");
    }
}
