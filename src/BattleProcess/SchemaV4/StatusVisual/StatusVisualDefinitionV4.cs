/*
 * Defines the JSON shape of one SchemaV4 status: identity, metadata, duration, behaviour switches,
 * dispel and stacking traits, presentation, and a list of triggered effect entries.
 * System.Text.Json binds each property through its JsonPropertyName, and many of the keys are
 * Chinese. The boolean switches such as SkipAction store nothing themselves; they read and write
 * bits of the Behavior flag set. Behavior itself is JsonIgnore'd, so those flags reach JSON only
 * through the booleans. StatusMovementSpec, StatusMetadata and AffectEntry are nested payloads
 * that carry their own defaults.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Status;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.StatusVisual
{
    /// <summary>
    /// SchemaV4 状态视觉+机制复合定义。
    /// </summary>
    public class StatusVisualDefinitionV4
    {
        /// <summary>
        /// Property initializers supply the value when a key is missing from the JSON, because the
        /// deserializer only assigns the keys that are present. For example, an absent
        /// schema_version stays "4.0".
        /// </summary>
        [JsonPropertyName("schema_version")] public string SchemaVersion { get; set; } = "4.0";
        [JsonPropertyName("id")] public string Id { get; set; } = string.Empty;
        /// <summary>
        /// Numeric id in the StatusIds domain. Id above is a separate string key, and nothing here
        /// keeps the two consistent.
        /// </summary>
        [JsonPropertyName("status_id")] public int StatusId { get; set; }

        [JsonPropertyName("metadata")] public StatusMetadata Metadata { get; set; } = new StatusMetadata();

        // 持续性
        [JsonPropertyName("持续回合")] public int DurationTurns { get; set; }
        /// <summary>
        /// Has no initializer, so it is null when the key is absent, unlike Duration, which falls
        /// back to "permanent".
        /// </summary>
        [JsonPropertyName("duration_mode")] public string DurationModeStr { get; set; }
        [JsonPropertyName("duration")] public string Duration { get; set; } = "permanent";
        [JsonPropertyName("persistent_across_battles")] public bool PersistentAcrossBattles { get; set; } = true;

        // 行为（映射到 Behavior 标志位）
        [JsonPropertyName("跳过行动")]
        public bool SkipAction
        {
            // True when the SkipAction bit is set in Behavior, regardless of any other bits.
            get => HasBeh(StatusBehavior.SkipAction);
            set => SetBeh(StatusBehavior.SkipAction, value);
        }
        [JsonPropertyName("就绪自动行动")] public bool AutoActOnTurnStart { get; set; }
        [JsonPropertyName("防御法防减免百分比")] public float DefenseReductionPct { get; set; }
        /// <summary>
        /// Tests for overlap with b. For a single-bit flag this means the bit is set; passing None
        /// always yields false.
        /// </summary>
        private bool HasBeh(StatusBehavior b) => (Behavior & b) != StatusBehavior.None;
        /// <summary>
        /// Sets or clears only the bits in b and leaves the rest alone. Example: starting from
        /// ForbidCast, setting SkipAction to true gives ForbidCast|SkipAction, and setting it back
        /// to false returns to ForbidCast.
        /// </summary>
        private void SetBeh(StatusBehavior b, bool on) => Behavior = on ? (Behavior | b) : (Behavior & ~b);
        [JsonPropertyName("免疫封印")]
        public bool ImmuneToSeal
        {
            get => HasBeh(StatusBehavior.ImmuneToSeal);
            set => SetBeh(StatusBehavior.ImmuneToSeal, value);
        }
        [JsonPropertyName("禁施法")]
        public bool ForbidCast
        {
            get => HasBeh(StatusBehavior.ForbidCast);
            set => SetBeh(StatusBehavior.ForbidCast, value);
        }
        [JsonPropertyName("禁技能栏技能")]
        public bool ForbidActiveSkills
        {
            get => HasBeh(StatusBehavior.ForbidActiveSkills);
            set => SetBeh(StatusBehavior.ForbidActiveSkills, value);
        }
        [JsonPropertyName("禁用物品")]
        public bool ForbidItem
        {
            get => HasBeh(StatusBehavior.ForbidItem);
            set => SetBeh(StatusBehavior.ForbidItem, value);
        }
        [JsonPropertyName("重定向到施加者")]
        public bool RedirectToApplier
        {
            // The 重定向到施加者 key is backed by the Taunt flag, not by a flag with a matching name.
            get => HasBeh(StatusBehavior.Taunt);
            set => SetBeh(StatusBehavior.Taunt, value);
        }
        [JsonPropertyName("入向法术重定向到施加者")]
        public bool RedirectIncomingSpellToApplier
        {
            get => HasBeh(StatusBehavior.RedirectIncomingSpellToApplier);
            set => SetBeh(StatusBehavior.RedirectIncomingSpellToApplier, value);
        }
        [JsonPropertyName("禁复活")]
        public bool BlocksRevive
        {
            get => HasBeh(StatusBehavior.BlocksRevive);
            set => SetBeh(StatusBehavior.BlocksRevive, value);
        }
        // 仅内部状态标志位
        public bool ForbidSummon
        {
            // These three properties have no JsonPropertyName, so unless the serializer options
            // say otherwise they are still serialized, under their C# names.
            get => HasBeh(StatusBehavior.ForbidSummon);
            set => SetBeh(StatusBehavior.ForbidSummon, value);
        }
        public bool ForbidFabao
        {
            get => HasBeh(StatusBehavior.ForbidFabao);
            set => SetBeh(StatusBehavior.ForbidFabao, value);
        }
        public bool Untargetable
        {
            get => HasBeh(StatusBehavior.Untargetable);
            set => SetBeh(StatusBehavior.Untargetable, value);
        }
        [JsonPropertyName("可抢夺")] public bool CanSteal { get; set; }
        [JsonPropertyName("可转移")] public bool CanTransfer { get; set; }
        [JsonPropertyName("隐藏")] public bool Hidden { get; set; }
        [JsonPropertyName("被打掉几率")] public int RemoveByDamageChance { get; set; }
        [JsonPropertyName("物理来袭闪避几率")] public int IncomingPhysicalEvadePct { get; set; }
        /// <summary>
        /// Numeric source skill. StatusMetadata.SourceSkill separately holds a skill name as a
        /// string.
        /// </summary>
        [JsonPropertyName("来源技能")] public int SourceSkillId { get; set; }

        /// <summary>
        /// Left null when absent, unlike Metadata and AffectEntries, which default to fresh
        /// instances.
        /// </summary>
        [JsonPropertyName("entrance_movement")] public StatusMovementSpec? EntranceMovement { get; set; }
        [JsonPropertyName("exit_movement")] public StatusMovementSpec? ExitMovement { get; set; }

        // 数值层
        [JsonIgnore] public StatusBehavior Behavior { get; set; } = StatusBehavior.None;
        /// <summary>
        /// Has no attribute, so it uses the C# name in JSON and defaults to 0.
        /// </summary>
        public int MeleeRedirectChance { get; set; } = 0;

        // 派生特征
        [JsonPropertyName("类型"), JsonConverter(typeof(JsonStringEnumConverter))] public StatusEffectKind Kind { get; set; } = StatusEffectKind.Neutral;
        /// <summary>
        /// Unlike Kind and DispelCategory, this property has no JsonStringEnumConverter. It is
        /// therefore read and written as a number unless the serializer options add a converter.
        /// </summary>
        [JsonPropertyName("驱散抗性")] public DispelResist DispelResist { get; set; } = DispelResist.Dispellable;
        [JsonPropertyName("驱散类别"), JsonConverter(typeof(JsonStringEnumConverter))] public DispelCategory DispelCategory { get; set; } = DispelCategory.None;
        /// <summary>
        /// Defaults to 1 when the key is absent.
        /// </summary>
        [JsonPropertyName("最大层数")] public int MaxStacks { get; set; } = 1;
        [JsonPropertyName("图标优先级")] public int IconPriority { get; set; } = 50;

        // 表现
        [JsonPropertyName("显示色")] public string DisplayColor { get; set; } = string.Empty;
        /// <summary>
        /// Free-form text that stays empty unless the JSON sets it.
        /// </summary>
        [JsonPropertyName("叠加策略")] public string Stacking { get; set; } = string.Empty;
        
        // 效果列表（AffectEntry）
        [JsonPropertyName("affect_entries")] public List<AffectEntry> AffectEntries { get; set; } = new List<AffectEntry>();
    }

    public sealed class StatusMovementSpec
    {
        [JsonPropertyName("move_type")] public string MoveType { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to 0.3 when the key is absent.
        /// </summary>
        [JsonPropertyName("duration_sec")] public double DurationSec { get; set; } = 0.3;
        [JsonPropertyName("offset_x")] public double OffsetX { get; set; } = 0;
        [JsonPropertyName("offset_y")] public double OffsetY { get; set; } = 0;
        /// <summary>
        /// Has no initializer, so it is null when the key is absent.
        /// </summary>
        [JsonPropertyName("bound_to")] public string BoundTo { get; set; }
    }

    public class StatusMetadata
    {
        [JsonPropertyName("display_name")] public string DisplayName { get; set; } = string.Empty;
        [JsonPropertyName("description")] public string Description { get; set; } = string.Empty;
        [JsonPropertyName("tooltip")] public string Tooltip { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to "visual_receipt" when the key is absent.
        /// </summary>
        [JsonPropertyName("category")] public string Category { get; set; } = "visual_receipt";
        [JsonPropertyName("tags")] public List<string> Tags { get; set; } = new List<string>();
        [JsonPropertyName("effect_text")] public string EffectText { get; set; } = string.Empty;
        [JsonPropertyName("value_field")] public string ValueField { get; set; } = string.Empty;
        [JsonPropertyName("value_unit")] public string ValueUnit { get; set; } = "点";
        [JsonPropertyName("source_skill")] public string SourceSkill { get; set; } = string.Empty;
        [JsonPropertyName("own_identity")] public bool OwnIdentity { get; set; }
        [JsonPropertyName("buff_debuff")] public string BuffDebuff { get; set; } = string.Empty;
    }

    public class AffectEntry
    {
        [JsonPropertyName("trigger")] public string Trigger { get; set; } = string.Empty;
        /// <summary>
        /// Stored as text with a default of "100". Nothing here parses it.
        /// </summary>
        [JsonPropertyName("chance")] public string Chance { get; set; } = "100";
        /// <summary>
        /// Defaults to 5 when the key is absent.
        /// </summary>
        [JsonPropertyName("priority")] public int Priority { get; set; } = 5;
        [JsonPropertyName("is_extra_action")] public bool IsExtraAction { get; set; } = false;
        [JsonPropertyName("effects")] public List<EffectStep> Effects { get; set; } = new List<EffectStep>();

        /// <summary>
        /// These nullable keys stay null when absent, which keeps "not given" distinct from an
        /// empty value.
        /// </summary>
        [JsonPropertyName("guard")] public string? Guard { get; set; }
        [JsonPropertyName("proc_key")] public string? ProcKey { get; set; }
        [JsonPropertyName("_comment")] public string? Comment { get; set; }
        /// <summary>
        /// TriggerTip has three states (null, true, false), whereas TipOnTarget below is a plain
        /// bool that defaults to false.
        /// </summary>
        [JsonPropertyName("trigger_tip")] public bool? TriggerTip { get; set; }
        [JsonPropertyName("tip_text")] public string? TipText { get; set; }
        [JsonPropertyName("rate_buff_channel")] public string? RateBuffChannel { get; set; }
        [JsonPropertyName("tip_on_target")] public bool TipOnTarget { get; set; } = false;
        [JsonPropertyName("exclusive_group")] public string? ExclusiveGroup { get; set; }
    }
}
