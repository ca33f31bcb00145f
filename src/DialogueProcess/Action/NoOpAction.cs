/*
 * Placeholder action that keeps whatever name it is built with and does nothing when executed,
 * ignoring args and context.
 */
namespace Lordemex.SharedLogic.DialogueProcess.Action;

/// <summary>
/// 无副作用占位 Action。不改任何状态。
/// </summary>
public sealed class NoOpAction : IDialogueAction
{
    public string Name { get; }
    public NoOpAction(string name) => Name = name;
    public void Execute(System.Collections.Generic.IReadOnlyDictionary<string, object> args, IDialogueActionContext ctx) { }
}
