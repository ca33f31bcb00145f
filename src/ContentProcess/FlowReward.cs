/*
 * Domain handlers that carry out flow intents outside the flow core. DispatchContext supplies the
 * facts, clock, account, snapshot, content store and reward sink. RewardDomainHandler loads a
 * reward_ref from content and settles it through RewardAdapter against the snapshot's settlements,
 * binding grant values and checking equipment grants in the callback it passes to Settle. Its
 * RestoreCommittedResult replays a stored receipt into the snapshot. DelegateDomainHandler wraps a
 * function as a handler.
 */
namespace Lordemex.SharedLogic.ContentProcess;

public sealed class DispatchContext
{
    public string? ActivationId { get; init; }
    public IFactProvider Facts { get; init; } = null!;
    public DateTimeOffset Now { get; init; }
    public long AccountId { get; init; }
    public Action<string, object?> Push { get; init; } = null!;
    public RunSnapshot? Snapshot { get; init; }
    public IContentStore? Content { get; init; }
    public IRewardSink? RewardSink { get; init; }
}

public sealed class RewardDomainHandler : IDomainIntentHandler, ICommittedDomainHandler
{
    /// <summary>
    /// Returns "rejected" when reward_ref is absent or null or the content store does not hold it;
    /// otherwise returns the status of the settlement.
    /// </summary>
    public string Execute(FlowIntent intent, DispatchContext ctx)
    {
        if (intent.Params.TryGetValue("reward_ref", out var ref0) && ref0 is not null
            && ctx.Content!.TryGet(ref0, out var rewardDefinition, out _))
        {
            var doc = System.Text.Json.JsonSerializer.Deserialize<ContentDocument>(rewardDefinition.ToJsonString())!;
            var beneficiary = intent.Params.TryGetValue("beneficiary", out var beneficiaryText) ? beneficiaryText : "self";
            // Example: the default beneficiary for account 42 gives the timeline key "self:42".
            var timelineKey = $"{beneficiary}:{ctx.AccountId}";
            // The intent's RunId is overwritten with the snapshot's run before settlement.
            intent.RunId = ctx.Snapshot!.RunId;
            return RewardAdapter.Settle(
                intent, doc, timelineKey, ctx.RewardSink,
                ctx.Snapshot.Settlements, ctx.Now,
                grants =>
                {
                    RewardValues.Bind(doc, grants, ctx);
                    PrepareEquipment(grants, ctx);
                }, false).Status;
        }
        return "rejected";
    }
    /// <summary>
    /// Checks every equipment grant and throws on the first bad one. A template grant needs a count
    /// of at least 1, no recipe, and an itemRef that parses as a positive integer: "12" passes,
    /// while "0" and "abc" throw. A recipe grant has its character expression checked as an int
    /// character_id, evaluated, and replaced by a literal.
    /// </summary>
    private static void PrepareEquipment(IReadOnlyList<RewardDef.Grant> grants, DispatchContext context)
    {
        foreach (var grant in grants.Where(grant => grant.Type == "equipment"))
        {
            if (grant.Value < 1) throw new InvalidOperationException("装备奖励数量须为正数");
            if (grant.ItemRef is not null)
            {
                if (grant.Equipment is not null) throw new InvalidOperationException("装备奖励itemRef和recipe不能同时指定");
                if (!int.TryParse(grant.ItemRef, out var templateId) || templateId <= 0)
                    throw new InvalidOperationException("装备奖励itemRef须为正整数模板ID");
                continue;
            }
            var recipe = grant.Equipment ?? throw new InvalidOperationException("装备奖励缺少recipe");
            var expression = System.Text.Json.JsonSerializer.SerializeToElement(recipe.Character);
            var issues = new List<ValidationIssue>();
            // The expression is validated against the plan that is active for the snapshot's call
            // stack, so it can refer to that flow's locals.
            var activePlan = context.Snapshot!.Program!.Flows[context.Snapshot.FlowId];
            FlowValues.ValidateExpression(expression, FlowSubflows.ActivePlan(activePlan, context.Snapshot), new FlowLocal { Type = "int", Unit = "character_id" }, "/equipment/character", issues);
            if (issues.Count > 0) throw new InvalidOperationException(string.Join(";", issues));
            if (!FlowValues.Evaluate(expression, context.Snapshot, context.Facts, out var value, out var error))
                throw new InvalidOperationException("装备角色绑定失败: " + error);
            recipe.Character = new ValueExpr { Kind = "literal", Type = "int", Unit = "character_id", Value = value };
        }
    }
    /// <summary>
    /// Stores the receipt under its ReceiptId, replacing any receipt with the same id. The JSON is
    /// then forwarded to the sink when the sink also restores committed results.
    /// </summary>
    public void RestoreCommittedResult(string resultJson, DispatchContext context)
    {
        var receipt = System.Text.Json.JsonSerializer.Deserialize<SettlementReceipt>(resultJson)!;
        context.Snapshot!.Settlements[receipt.ReceiptId] = receipt;
        if (context.RewardSink is ICommittedDomainHandler restore) restore.RestoreCommittedResult(resultJson, context);
    }
}

public sealed class DelegateDomainHandler : IDomainIntentHandler
{
    private readonly Func<FlowIntent, DispatchContext, string> _fn;
    public DelegateDomainHandler(Func<FlowIntent, DispatchContext, string> fn) => _fn = fn;
    public string Execute(FlowIntent intent, DispatchContext ctx) => _fn(intent, ctx);
}
