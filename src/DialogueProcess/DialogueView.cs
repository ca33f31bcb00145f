/*
 * Data carriers returned to the client: a DialogueView for the current node and its visible
 * options, and a DialogueChooseOutcome that wraps either the next view or a close. Closed is
 * derived from Next being null, so the two cannot disagree.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.DialogueProcess;

/// <summary>当前节点经 condition 过滤后的可展示视图（客户端据此渲染对话框）。</summary>
public sealed class DialogueView
{
    public string NpcKey { get; init; } = "";
    public string? Model { get; init; }
    public string? NameKey { get; init; }
    public string NodeId { get; init; } = "";
    public string TextKey { get; init; } = "";
    public List<DialogueOptionView> Options { get; init; } = new();
}

public sealed class DialogueOptionView
{
    public string Id { get; init; } = "";
    public string TextKey { get; init; } = "";
    public bool Highlight { get; init; }
}

/// <summary>选项执行结果（执行动作后：刷新为下一视图或关框）。</summary>
public sealed class DialogueChooseOutcome
{
    /// <summary>true=关闭对话框；false=刷新为下一视图。</summary>
    public bool Closed => Next == null;

    /// <summary>关框时为 null；继续对话时为新视图（含剩余可用选项）。</summary>
    public DialogueView? Next { get; init; }

    public static DialogueChooseOutcome Close() => new() { Next = null };
    /// <summary>
    /// A null view passed here yields an outcome that reports Closed.
    /// </summary>
    public static DialogueChooseOutcome Goto(DialogueView view) => new() { Next = view };
}
