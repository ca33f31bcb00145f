/*
 * A named dialogue action that receives its arguments as untyped objects by key, together with a
 * context. Each action has to cast the values it reads.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.DialogueProcess.Action;

public interface IDialogueAction
{
    string Name { get; }
    void Execute(IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx);
}
