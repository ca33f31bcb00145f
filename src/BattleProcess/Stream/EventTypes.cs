/*
 * Event type names for the battle stream, each a snake_case string. Several equal constants
 * defined elsewhere: Damage matches AttributeModKeys.Damage, and WillChanged, ComboChanged and
 * ResourceChanged match ResourceEmitChannel.Will, Combo and Generic. Each of those channel values
 * therefore compares equal to its event name.
 */
namespace Lordemex.SharedLogic.BattleProcess.Stream;

public static class EventTypes
{
    public const string UnitPresence = "unit_presence";
    /// <summary>
    /// Besides start and end, an action has aborted, paused, resumed and canceled as separate event
    /// names.
    /// </summary>
    public const string ActionStart = "action_start";
    public const string ActionEnd = "action_end";
    public const string ActionAborted = "action_aborted";
    public const string ActionPaused = "action_paused";
    public const string ActionResumed = "action_resumed";
    public const string ActionCanceled = "action_canceled";
    /// <summary>
    /// SegmentSkipped is a name of its own, apart from SegmentEnd.
    /// </summary>
    public const string SegmentStart = "segment_start";
    public const string SegmentEnd = "segment_end";
    public const string SegmentSkipped = "segment_skipped";
    public const string AnimPlay = "anim_play";
    public const string AnimInterrupt = "anim_interrupt";
    public const string FxPlay = "fx_play";
    public const string SfxPlay = "sfx_play";
    public const string FloatingText = "floating_text";
    public const string SkillTip = "skill_tip";
    public const string SkillBanner = "skill_banner";
    public const string SystemTip = "system_tip";
    public const string RevealInfo = "reveal_info";
    /// <summary>
    /// Damage and Heal are separate names from hp_changed, mp_changed, rage_changed and
    /// max_hp_changed.
    /// </summary>
    public const string Damage = "damage";
    public const string SpellSplash = "spell_splash";
    public const string SpellSplashFx = "spell_splash_fx";
    public const string DamageReflectAggregate = "damage_reflect_aggregate";
    public const string Heal = "heal";
    public const string HpChanged = "hp_changed";
    public const string MpChanged = "mp_changed";
    public const string RageChanged = "rage_changed";
    public const string MaxHpChanged = "max_hp_changed";
    public const string WillChanged = "will_changed";
    public const string ComboChanged = "combo_changed";
    public const string ResourceChanged = "resource_changed";
    public const string ShieldSync = "shield_sync";
    public const string Death = "death";
    public const string DeathPrevented = "death_prevented";
    public const string Revive = "revive";
    public const string StatusAdded = "status_added";
    public const string StatusRemoved = "status_removed";
    public const string StatusDecay = "status_decay";
    public const string StatusLayerChanged = "status_layer_changed";
    public const string TriggerFired = "trigger_fired";
    public const string TriggerBlocked = "trigger_blocked";
    /// <summary>
    /// The ATB events are progress, ready and snapshot.
    /// </summary>
    public const string AtbProgress = "atb_progress";
    public const string AtbReady = "atb_ready";
    public const string AtbSnapshot = "atb_snapshot";
    public const string WaitMarker = "wait_marker";
    public const string ProjectileEmit = "projectile_emit";
    public const string UnitRemoved = "unit_removed";
    public const string BattleEnd = "battle_end";
    public const string CombineJoin = "combine_join";
    public const string CaptureResult = "capture_result";
}
