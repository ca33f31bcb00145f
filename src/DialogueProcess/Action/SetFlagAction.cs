/*
 * Sets the dialogue flag named by the key arg on the context, with the value arg read with true
 * passed as its default, then logs key and value.
 */
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.DialogueProcess.Action;

public sealed class SetFlagAction : IDialogueAction
{
    public string Name => "set_flag";
    public void Execute(System.Collections.Generic.IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx)
    {
        string key = ActionArgs.GetString(args, "key");
        bool value = ActionArgs.GetBool(args, "value", true);
        ctx.SetFlag(key, value);
        BattleLog.Debug($"[DialogueAction.set_flag] {key}={value}");
    }
}
