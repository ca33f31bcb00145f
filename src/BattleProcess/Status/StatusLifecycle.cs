/*
 * Names for status lifecycle hooks, where each string equals its member's own name. They cover a
 * status's attach, tick and removal; turn, command, action, damage, heal and death steps in
 * Pre/Post pairs; calculation and roll steps; and action-bar timing. The constants carry no order
 * of their own, so any sequence comes from the code that raises them.
 */
namespace Lordemex.SharedLogic.BattleProcess.Status;

public static class StatusLifecycle
{
    /// <summary>
    /// These keys cover a status's own lifetime: attaching, ticking, expiring, removal, layer
    /// changes and refresh.
    /// </summary>
    public const string OnAttach = "OnAttach";
    public const string OnTick = "OnTick";
    public const string OnExpire = "OnExpire";
    public const string OnRemove = "OnRemove";
    public const string OnLayerChange = "OnLayerChange";
    public const string OnRefresh = "OnRefresh";
    public const string OnTurnStart = "OnTurnStart";
    public const string OnTurnEnd = "OnTurnEnd";
    public const string OnPreCommand = "OnPreCommand";
    public const string OnPostCommand = "OnPostCommand";
    public const string OnPreAction = "OnPreAction";
    public const string OnPostAction = "OnPostAction";
    /// <summary>
    /// The Pre and Post keys pair up around the damage, heal and death steps, giving two separate
    /// strings for each step.
    /// </summary>
    public const string OnPreDamage = "OnPreDamage";
    public const string OnPostDamage = "OnPostDamage";
    public const string OnPreHeal = "OnPreHeal";
    public const string OnPostHeal = "OnPostHeal";
    public const string OnPreDeath = "OnPreDeath";
    public const string OnPostDeath = "OnPostDeath";
    public const string OnRevive = "OnRevive";
    public const string OnAnyAttack = "OnAnyAttack";
    public const string OnBattleLoad = "OnBattleLoad";
    public const string OnBattleStart = "OnBattleStart";
    public const string OnBattleEnd = "OnBattleEnd";
    public const string OnAnyUnitCommand = "OnAnyUnitCommand";
    /// <summary>
    /// From here on, most keys name a single calculation or roll step rather than a before/after
    /// pair.
    /// </summary>
    public const string OnTargetResolve = "OnTargetResolve";
    public const string OnCostCalc = "OnCostCalc";
    public const string OnPreCast = "OnPreCast";
    public const string OnPostCast = "OnPostCast";
    public const string OnDamageCalc = "OnDamageCalc";
    public const string OnDamageApply = "OnDamageApply";
    public const string OnHitCheck = "OnHitCheck";
    public const string OnCritRoll = "OnCritRoll";
    public const string OnReflectRoll = "OnReflectRoll";
    public const string OnSplitCoefCalc = "OnSplitCoefCalc";
    public const string OnHealCalc = "OnHealCalc";
    public const string OnHealCrit = "OnHealCrit";
    public const string OnSealRoll = "OnSealRoll";
    public const string OnFinalDamage = "OnFinalDamage";
    public const string OnConsume = "OnConsume";
    public const string OnStatusAttachAttempt = "OnStatusAttachAttempt";
    public const string OnResourceChange = "OnResourceChange";
    public const string OnDispel = "OnDispel";
    public const string OnKnockback = "OnKnockback";
    public const string OnFatalDamage = "OnFatalDamage";
    public const string OnAnyHeal = "OnAnyHeal";
    public const string OnAnyDeath = "OnAnyDeath";
    /// <summary>
    /// The action-bar keys cover ready, breakpoint, tick, reset and manipulation. Speed change,
    /// time dilation and extra-action keys sit next to them.
    /// </summary>
    public const string OnActionBarReady = "OnActionBarReady";
    public const string OnActionBarBreakpoint = "OnActionBarBreakpoint";
    public const string OnTriggerRoll = "OnTriggerRoll";
    public const string OnSuppressCheck = "OnSuppressCheck";
    public const string OnEnableCheck = "OnEnableCheck";
    public const string OnAttributeQuery = "OnAttributeQuery";
    public const string OnFormulaResolve = "OnFormulaResolve";
    public const string OnActionBarTick = "OnActionBarTick";
    public const string OnActionBarReset = "OnActionBarReset";
    public const string OnActionBarManipulate = "OnActionBarManipulate";
    public const string OnSpeedChange = "OnSpeedChange";
    public const string OnTimeDilation = "OnTimeDilation";
    public const string OnExtraActionScheduled = "OnExtraActionScheduled";
    public const string OnExtraActionExecuted = "OnExtraActionExecuted";
    public const string OnUnitMovement = "OnUnitMovement";
    public const string OnFleeCheck = "OnFleeCheck";
}
