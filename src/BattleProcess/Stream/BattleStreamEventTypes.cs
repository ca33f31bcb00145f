namespace Lordemex.SharedLogic.BattleProcess.Stream;

/// <summary>
/// These strings are stream protocol keys; renaming one breaks consumers that match on the old
/// text.
/// </summary>
public static class EventTypes
{
    // ─── 单位与动作层（瞬时）
    public const string UnitPresence = "unit_presence"; // 召唤/刷新单位在场
    public const string ActionStart = "action_start";
    public const string ActionEnd = "action_end";
    public const string ActionAborted = "action_aborted";      // UI 抢占截杀
    public const string ActionPaused = "action_paused";       // PAUSED 标记
    public const string ActionResumed = "action_resumed";     // RESUMED 标记
    public const string ActionCanceled = "action_canceled";    // CANCELED 标记
    public const string SegmentStart = "segment_start";
    public const string SegmentEnd = "segment_end";
    public const string SegmentSkipped = "segment_skipped";
    // ─── 联合技入队标记（瞬时·procedure 端 AddKongBattleCommand 触发）
    public const string CombineJoin = "combine_join";

    // ─── 播放层（instantaneous，无 duration_ms，§3.1.2 exempt）
    public const string AnimPlay = "anim_play";        // 动画播放——播完为止
    /// <summary>
    /// Play events carry no duration and are not awaited by duration.
    /// </summary>
    public const string AnimInterrupt = "anim_interrupt";  // 强制打断
    public const string FxPlay = "fx_play";      // 全局特效——播完为止
    public const string SfxPlay = "sfx_play";     // 音效——播完为止
    public const string FloatingText = "floating_text"; // 漂浮战斗文字
    public const string SkillTip = "skill_tip";    // 技能咏唱左上角横向提示文字
    public const string SkillBanner = "skill_banner"; // 技能入场条幅（认知 A 策展）
    public const string SystemTip = "system_tip";   // 最右侧竖向系统提示信息
    public const string RevealInfo = "reveal_info";  // 反查信息卡（奇门遁甲等）

    // ─── 伤害/治疗层
    public const string Damage = "damage";
    public const string SpellSplash = "spell_splash";     // 法术星咒浮窗
    public const string SpellSplashFx = "spell_splash_fx";  // 法术星咒浮窗全局特效目标 X/Y 锚定
    public const string DamageReflectAggregate = "damage_reflect_aggregate"; // 反弹伤害一帧聚合
    public const string Heal = "heal";
    
    // ─── hook recipe 前置：HP/资源/状态实时变化（BattleOutcomeBus.OnChange） ──┐
    public const string HpChanged = "hp_changed";        // 规则五·播放层触发 → EventType.HpChanged
    public const string MpChanged = "mp_changed";        // 规则五·播放层触发 → EventType.MpChanged
    public const string RageChanged = "rage_changed";      // 规则五·播放层触发 → EventType.RageChanged
    public const string MaxHpChanged = "max_hp_changed";    // 规则五·播放层触发 → EventType.MaxHpChanged（KybUnit.SetMaxHp 路径）
    public const string WillChanged = "will_changed";      // 第十层交互域：行动意志值（WP）独立槽位
    public const string ComboChanged = "combo_changed";     // 第十层交互域：技能资源（AP）独立槽位
    public const string ResourceChanged = "resource_changed";  // 第十层交互域：统一资源事件（兼容兜底·payload.ResourceType 区分 WP/AP/EP）
    /// <summary>
    /// Carries aggregated signed shield totals, not per-type breakdowns.
    /// </summary>
    public const string ShieldSync = "shield_sync";      //  玩家 Ui 替身盾视觉播放层专用事件（§11.2.A）：总额+透支 signed 绝对值求和·不拆 shield_type
    public const string Death = "death";          // 规则五·播放层触发 → EventType.UnitDestroyed
    /// <summary>
    /// Folding treats it as a no-op, so it does not change reconciled state.
    /// </summary>
    public const string DeathPrevented = "death_prevented";         // 第十层交互域：致死防护层具体防护行为（对账附录 §1.4.14 缺口·fold 视为 no-op）
    /// <summary>
    /// Also a no-op when folded, like DeathPrevented.
    /// </summary>
    public const string Revive = "revive";              // 第十层交互域：单体复活/恢复战斗（rawstr.txt id=65·对账附录 §1.4.15 缺口·fold 视为 no-op）

    // ─── 状态层 + 触发层
    public const string StatusAdded = "status_added";
    public const string StatusRemoved = "status_removed";
    public const string StatusDecay = "status_decay";
    public const string StatusLayerChanged = "status_layer_changed";
    public const string TriggerFired = "trigger_fired";
    public const string TriggerBlocked = "trigger_blocked";

    // ─── ATB 行动条（算层只产状态变化信号 + 单元步 + 时间单位 + WaitMarker）
    public const string AtbProgress = "atb_progress";          // 每 2 tick 一条·所有单位行动槽进度快照（服务端订阅 + 客户端动图绑定）
    /// <summary>
    /// Currently not consumed.
    /// </summary>
    public const string AtbReady = "atb_ready";             // 进度达 MaxAp·行动就绪（未消费·接线预留）
    public const string AtbSnapshot = "atb_snapshot";         // 全量行动条快照（协议组1 整前改造 1.4·BattleReport.AtbSnapshot 字段）·9/18/20 兼容（缺字段=undefined）
    /// <summary>
    /// Produced only by the playback engine, never by the calculation layer.
    /// </summary>
    public const string WaitMarker = "wait_marker";          // Wait 步骤标记（仅播放引擎用·算层不产）
    public const string ProjectileEmit = "projectile_emit";     // 子弹 emit 点标记（仅播放引擎用·算层不产）

    // ─── 生命周期
    public const string UnitRemoved = "unit_removed";
    public const string BattleEnd = "battle_end";
    
    // ─── 捕捉有效性反馈（record.txt 评估 3 第 5 四极 · 同类转化过渡闭环）
    public const string CaptureResult = "capture_result"; // 听桥接认层事件名 "capture_result" 而非 DRAFT "capture_attempt"·PayloadJson {"Success":bool} 保 DTO 兼容
    
    // ─── 宠物祝福触发层（备份.as:17829-17834 主动出手 TrigAppendSkill for 宠物技能）
    //   听译 阶段 B 播放只读层 决Q ②：走 segment 方案·与敌宠进场三事件共用 _SummonPet 共管台路径·
    //   ui 上方小框提示宠物名（SkillTip 走 StreamResolver 现成分支）·MonsterTip 字段未绑定（DRAFT 延后）。
    public const string PetBlessTrigger = "pet_bless_trigger"; // 宠物祝福真触发层（Type=62 ResultType=6 + `"第 N 回合，宠物祝福！"`）· 决Q ② BySkillId/FxId="宠物祝福"/PetId/Round 四字段 fold:"visual" 入 segment
}

/// <summary>
/// 伤害 kind 词表（根真相位 §2.2·与备份.as:2233,81533,29714,31401,30119 + 9 份 BattleLogic 的 damageKind param 对齐）。
/// </summary>
public static class DamageKinds
{
    /// <summary>
    /// Lowercase strings passed as the damageKind parameter must match exactly.
    /// </summary>
    public const string Physical = "physical"; // 物理
    public const string Magic = "magic"; // 法术
    public const string Dot = "dot"; // 持续伤害
    public const string Reflect = "reflect"; // 反弹伤害
    public const string Counter = "counter"; // 反击伤害
    public const string HealNeg = "heal_neg"; // 治疗变负（减疗）
}

/// <summary>
/// 等待策略词表（对齐 四极文档 第6四极 5 策略 + IoBattle S6）。
/// </summary>
public static class WaitStrategies
{
    /// <summary>
    /// The default strategy; the others are opt-in.
    /// </summary>
    public const string BlockUntilAnimEnd = "block_until_anim_end"; // 必需——默认等本段动画播完才继续
    public const string BlockUntilPhase = "block_until_phase";    // 可选——等回合阶段切换
    public const string BlockUntilEventId = "block_until_event_id";  // 可选——等特定事件（按 event_id）
    public const string Parallel = "parallel";             // 可选——并行不等待
    public const string NoWait = "no_wait";              // 显式标记
}
