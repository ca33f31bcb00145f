using Lordemex.SharedLogic.Conditions;
using Lordemex.SharedLogic.QuestProcess;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.DialogueProcess.Action;

/// <summary>
/// 副作用意图：
/// 被 Action(grant_equipment/grant_pet/grant_resource 等)「登记」为副作用，
/// 由 Server 侧真实执行（入背包/发奖励）。Action 仅登记意图，确定、可测。
/// </summary>
public sealed class DialogueSideEffect
{
    /// <summary>副作用种类，对应 Action 注册名：grant_equipment/grant_pet/grant_resource。</summary>
    public string Kind { get; }
    /// <summary>副作用参数。</summary>
    public IReadOnlyDictionary<string, object> Args { get; }
    /// <summary>
    /// Args are stored as given, not copied. Changes the caller makes later show up in the stored
    /// effect.
    /// </summary>
    public DialogueSideEffect(string kind, IReadOnlyDictionary<string, object> args) { Kind = kind; Args = args; }
}

/// <summary>
/// 动作执行上下文 —— 打包 Action 运行期依赖（任务状态 / 条件上下文 / 状态修改入口），
/// 避免每个 Action 构造函数各自传一堆参数。
/// </summary>
public interface IDialogueActionContext
{
    /// <summary>领域服务（任务推进：Accept / Advance / Complete / Cancel）。</summary>
    QuestService QuestService { get; }
    /// <summary>任务进度状态。</summary>
    QuestProgressState QuestState { get; }
    /// <summary>条件上下文（供 requires 转换条件求值）。</summary>
    IConditionContext Condition { get; }
    /// <summary>当前 unix 秒（任务接取时间戳等）。</summary>
    long NowUnix { get; }

    /// <summary>设置对话旗标（完成门控 / flag 转换条件读取）。</summary>
    void SetFlag(string key, bool value);
    /// <summary>全局计数器（限次 grant 的计数载体），不归属 Action。</summary>
    int GetCounter(string key);
    /// <summary>
    /// Limited grants read this counter before emitting. The counter must be raised only after a
    /// grant, or caps fire one grant early.
    /// </summary>
    void IncCounter(string key);
    /// <summary>登记一条副作用意图（装备/宠物/资源），由 Server 执行器真发放。</summary>
    void Emit(DialogueSideEffect effect);

    /// <summary>按计数加：默认实现调用 <see cref="IncCounter"/> 共 delta 次。</summary>
    void AddCounter(string key, int delta) { for (int i = 0; i < delta; i++) IncCounter(key); }

    /// <summary>直接设置对话文案（NPC 台词）。</summary>
    void SetReply(string? textKey);

    /// <summary>已完成剧情任务 ID。</summary>
    IReadOnlyList<int> CompletedQuestIds { get; }

    /// <summary>记入已完成剧情任务。<see cref="CompleteQuestAction"/> 收尾成功后调用。</summary>
    void MarkQuestCompleted(int questId);
}
