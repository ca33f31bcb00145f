/*
 * Reads quest_id and an optional step from the action args, asks the quest service to advance that
 * quest in the context's quest state, and only logs the returned result.
 */
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.DialogueProcess.Action;

public sealed class AdvanceQuestAction : IDialogueAction
{
    public string Name => "advance_quest";
    public void Execute(System.Collections.Generic.IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx)
    {
        int questId = ActionArgs.GetInt(args, "quest_id");
        int? step = ActionArgs.GetIntOrNull(args, "step");
        var r = ctx.QuestService.Advance(ctx.QuestState, questId, step);
        BattleLog.Debug($"[DialogueAction.advance_quest] quest_id={questId} step={step} → {r}");
    }
}
