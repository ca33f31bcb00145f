/*
 * Defines the closed set of trigger names that effect data may use: 77 string constants, each
 * spelled exactly like its own identifier, all gathered into AllValid. IsValid checks a name
 * against that set, and Count reports the set's size. The class assigns no order, timing or
 * grouping to the triggers; it only names them and answers membership questions. Adding a trigger
 * means declaring the constant and also adding it to AllValid, or IsValid will reject the new
 * name.
 */
namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Enums;

/// <summary>
/// 玩法效果 trigger 名称。
/// </summary>
public static class TriggerKind
{
    /// <summary>
    /// Values match their identifiers and lookups are case-sensitive, so data spelling onattach, or
    /// OnAttach with a trailing space, fails IsValid.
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
    /// Damage, heal and death each have separate Pre and Post names; within this class they are
    /// independent strings with no link between them.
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
    public const string OnEnter = "OnEnter";
    public const string OnAnyUnitCommand = "OnAnyUnitCommand";
    public const string OnTargetResolve = "OnTargetResolve";
    public const string OnCostCalc = "OnCostCalc";
    public const string OnPreCast = "OnPreCast";
    public const string OnPostCast = "OnPostCast";
    public const string OnDamageCalc = "OnDamageCalc";
    public const string OnDamageApply = "OnDamageApply";
    public const string OnHitCheck = "OnHitCheck";
    public const string OnDodge = "OnDodge";
    public const string OnCritRoll = "OnCritRoll";
    public const string OnReflectRoll = "OnReflectRoll";
    public const string OnSplitCoefCalc = "OnSplitCoefCalc";
    public const string OnHealCalc = "OnHealCalc";
    public const string OnHealCrit = "OnHealCrit";
    public const string OnSealRoll = "OnSealRoll";
    public const string OnSealSuccess = "OnSealSuccess";
    public const string OnSealFail = "OnSealFail";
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
    /// The ActionBar names are split across rows in AllValid, but a set lookup does not depend on
    /// declaration order.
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
    public const string OnIncomingPhysicalAttack = "OnIncomingPhysicalAttack";
    public const string OnIncomingMagicAttack = "OnIncomingMagicAttack";
    public const string OnHostileMagicCast = "OnHostileMagicCast";
    public const string OnPostNormalAttack = "OnPostNormalAttack";
    public const string OnPreNormalAttack = "OnPreNormalAttack";
    public const string OnAttackResolved = "OnAttackResolved";
    public const string OnPostMagicHit = "OnPostMagicHit";
    public const string OnCastEffect = "OnCastEffect";
    public const string OnPassiveRecompute = "OnPassiveRecompute";
    public const string OnMasterPhysicalHit = "OnMasterPhysicalHit";
    public const string OnTargetCountResolve = "OnTargetCountResolve";
    public const string OnFleeCheck = "OnFleeCheck";

    /// <summary>
    /// Holds every constant declared above, 77 distinct strings, using the default ordinal
    /// comparer, so membership is exact and case-sensitive. IsValid and Count read the set at each
    /// call rather than a stored copy.
    /// </summary>
    public static readonly System.Collections.Generic.HashSet<string> AllValid = new()
    {
        OnAttach, OnTick, OnExpire, OnRemove, OnLayerChange, OnRefresh,
        OnTurnStart, OnTurnEnd, OnPreCommand, OnPostCommand, OnPreAction, OnPostAction,
        OnPreDamage, OnPostDamage, OnPreHeal, OnPostHeal, OnPreDeath, OnPostDeath,
        OnRevive, OnAnyAttack, OnBattleLoad, OnBattleStart, OnBattleEnd, OnEnter,
        OnAnyUnitCommand, OnTargetResolve, OnCostCalc, OnPreCast, OnPostCast,
        OnDamageCalc, OnDamageApply, OnHitCheck, OnDodge, OnCritRoll, OnReflectRoll,
        OnSplitCoefCalc, OnHealCalc, OnHealCrit, OnSealRoll, OnSealSuccess, OnSealFail,
        OnFinalDamage, OnConsume, OnStatusAttachAttempt, OnResourceChange, OnDispel,
        OnKnockback, OnFatalDamage, OnAnyHeal, OnAnyDeath,
        OnActionBarReady, OnActionBarBreakpoint, OnTriggerRoll,
        OnSuppressCheck, OnEnableCheck, OnAttributeQuery, OnFormulaResolve,
        OnActionBarTick, OnActionBarReset, OnActionBarManipulate, OnSpeedChange,
        OnTimeDilation, OnExtraActionScheduled, OnExtraActionExecuted, OnUnitMovement,
        OnIncomingPhysicalAttack, OnIncomingMagicAttack, OnHostileMagicCast,
        OnPostNormalAttack, OnPreNormalAttack, OnAttackResolved, OnPostMagicHit,
        OnCastEffect, OnPassiveRecompute, OnMasterPhysicalHit,
        OnTargetCountResolve, OnFleeCheck,
    };

    /// <summary>
    /// Null and empty are rejected before the lookup, so IsValid(null) and IsValid("") are both
    /// false. Any other string must equal one of the 77 names exactly.
    /// </summary>
    public static bool IsValid(string? kind) => !string.IsNullOrEmpty(kind) && AllValid.Contains(kind);
    /// <summary>
    /// Evaluated on every access rather than stored; with the set as declared it returns 77.
    /// </summary>
    public static int Count => AllValid.Count;
}
