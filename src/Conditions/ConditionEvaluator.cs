using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.ContentProcess;
using Lordemex.SharedLogic.QuestProcess.Data;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>
/// 条件 DSL 求值(spec §6)· 单一权威实现 · 客户端 / 服务端共享。
/// <para>内部已切到 1.17 <see cref="PredicateEvaluator"/> 内核 ·
/// <see cref="ConditionToPredicateAdapter"/> 在入口侧将 <see cref="ConditionNode"/> 编译为
/// <see cref="Predicate"/> · 再由 v1.0 内核统一求值。</para>
/// <para>调用方需同时提供 <see cref="IConditionContext"/>(旧数据访问契约 · 保留直到
/// 删除)· 由本类内部包成 1.17 <see cref="ConditionContextFactProvider"/>。</para>
/// </summary>
public static class ConditionEvaluator
{
    /// <summary>
    /// 求值条件 · null 节点视为 true(无条件通过)。
    /// AND / OR / NOT 见 spec §6.1。
    /// </summary>
    public static bool Evaluate(ConditionNode? node, IConditionContext ctx)
        => Evaluate(node, ctx, null, null, null, null);

    /// <summary>
    /// 求值条件 · 可选传入 <paramref name="questId"/> / <paramref name="nodeId"/> 用于日志上下文。
    /// 求值异常(<see cref="PredResult.Undefined"/> / <see cref="PredResult.Error"/>)降级 false + WARN 日志。
    /// </summary>
    public static bool Evaluate(
        ConditionNode? node,
        IConditionContext ctx,
        int? questId,
        string? nodeId = null,
        QuestCatalog? catalog = null,
        Action<PredOutcome>? onDiagnostic = null)
    {
        // A null tree means no condition, so it passes without compiling or logging.
        if (node == null) return true;
        // An object with no recognised field and no "op" would compile to Predicate.True anyway;
        // this check only adds a warning so empty data gets noticed.
        if (ConditionToPredicateAdapter.IsEmptyLeaf(node))
        {
            BattleLog.Warn(
                "[ConditionEvaluator] 空 ConditionNode(0 字段)· 视为 true · 检查数据",
                null);
            return true;
        }

        // Old trees are compiled first so both overloads share one evaluation path and one set of
        // degrade rules.
        var predicate = ConditionToPredicateAdapter.Compile(node);
        return Evaluate(predicate, ctx, questId, nodeId, catalog, onDiagnostic);
    }

    // -----------------------------------------------------------------------
    //  1.17 新增 · Predicate 重载(应用层直接构造新条件树)
    // -----------------------------------------------------------------------

    /// <summary>
    /// 用 1.17 <see cref="Predicate"/> 直接求值 · 语义与旧版一致(null = true · ERR/UNDEF 降级 false + WARN)。
    /// 内部将 <paramref name="ctx"/> 包成 1.17 <see cref="ConditionContextFactProvider"/> 透传 world.* 谓词。
    /// </summary>
    public static bool Evaluate(
        Predicate? predicate,
        IConditionContext ctx,
        int? questId = null,
        string? nodeId = null,
        QuestCatalog? catalog = null,
        Action<PredOutcome>? onDiagnostic = null)
    {
        if (predicate == null) return true;
        // The legacy context is wrapped per call; catalog may be null and is passed through
        // unchanged.
        return Evaluate(predicate, new ConditionContextFactProvider(ctx, catalog), questId, nodeId, onDiagnostic);
    }

    /// <summary>
    /// 暴露 <see cref="PredOutcome"/> 三态结果 · onDiagnostic 回调驱动的可观测性出口。
    /// 调用方可通过 onDiagnostic 接收 PredResult + Reason · 结合自己的 metrics / event sink 上报。
    /// 默认(null)行为不变 · Undefined / Error 降级 false + WARN 日志。
    /// </summary>
    public static bool Evaluate(
        Predicate? predicate,
        IFactProvider facts,
        int? questId = null,
        string? nodeId = null,
        Action<PredOutcome>? onDiagnostic = null)
    {
        // A null predicate passes before facts is checked, so a null provider only throws when
        // there is something to evaluate.
        if (predicate == null) return true;
        if (facts == null) throw new ArgumentNullException(nameof(facts));

        // Eval returns three states; only True maps to true, False falls through to false without
        // logging.
        var outcome = PredicateEvaluator.Eval(predicate, facts);
        // Undefined and Error both become false, so a broken condition never grants access, but
        // they are logged and reported unlike a plain False.
        if (outcome.Result == PredResult.Undefined || outcome.Result == PredResult.Error)
        {
            // The quest and node parts are omitted when absent so the log line stays readable for
            // anonymous calls.
            var qPart = questId.HasValue ? $" questId={questId.Value}" : "";
            var nPart = !string.IsNullOrEmpty(nodeId) ? $" nodeId={nodeId}" : "";
            BattleLog.Warn(
                $"[ConditionEvaluator] 条件求值异常({outcome.Result}){qPart}{nPart} · reason={outcome.Reason}",
                null);
            // The callback fires only for Undefined or Error, after the warning, never for True or
            // False.
            onDiagnostic?.Invoke(outcome);
            return false;
        }
        return outcome.Result == PredResult.True;
    }
}
