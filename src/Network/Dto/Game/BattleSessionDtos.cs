/*
 * Declares the data shapes a battle session exchanges: start, action, action-bar preview and exit
 * requests and responses, a sandbox for reading and editing units, and a rule-banner push, plus
 * the snapshot, formation, status and settlement payloads they nest. Start and action responses
 * carry the same next-actor fields, snapshot, and optional visual fields. The action and preview
 * requests send back a SessionId and an ActionWindowSeq that match fields on those responses. Only
 * the rule banner and the visual fields pin their JSON names with attributes; every other
 * property's wire name depends on the serializer options in use. JinChanTuning is the only type
 * with logic: it maps a tier to a damage fraction.
 */
using System.Collections.Generic;
using Lordemex.SharedLogic.BattleProcess.Stream;
using Lordemex.SharedLogic.BattleProcess.Scene;
using Lordemex.SharedLogic.BattleProcess.Skill;
using Lordemex.SharedLogic.BattleProcess.Status;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Script;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>战斗结算规则条广播（battle.rule_banner_push）。</summary>
    public sealed class BattleRuleBannerPushDto
    {
        /// <summary>
        /// Every string here defaults to empty, so a push that leaves out a key deserializes to ""
        /// rather than null, and readers need no null checks.
        /// </summary>
        [JsonPropertyName("session_id")]        public string SessionId { get; set; } = string.Empty;
        [JsonPropertyName("rule_code")]         public string RuleCode { get; set; } = string.Empty;
        [JsonPropertyName("title_zh")]          public string TitleZh { get; set; } = string.Empty;
        [JsonPropertyName("desc_zh")]           public string DescZh { get; set; } = string.Empty;
        [JsonPropertyName("outcome_mode")]      public string OutcomeMode { get; set; } = string.Empty;
        [JsonPropertyName("settle_outcome_label_zh")] public string SettleOutcomeLabelZh { get; set; } = string.Empty;
        [JsonPropertyName("environment_key")]   public string EnvironmentKey { get; set; } = string.Empty;
        [JsonPropertyName("environment_label_zh")] public string EnvironmentLabelZh { get; set; } = string.Empty;
        [JsonPropertyName("extra_hint_zh")]     public string ExtraHintZh { get; set; } = string.Empty;
        [JsonPropertyName("atmosphere_preset")] public string AtmospherePreset { get; set; } = string.Empty;
        /// <summary>
        /// Bool and int fields have no initializer, so a missing key reads as false or 0; a banner
        /// without "visible" is therefore hidden.
        /// </summary>
        [JsonPropertyName("visible")]           public bool Visible { get; set; }
        [JsonPropertyName("current_round")]     public int CurrentRound { get; set; }
        [JsonPropertyName("target_rounds")]     public int TargetRounds { get; set; }
    }

    /// <summary>
    /// Pairs a resource name with its cap. This class has no JsonPropertyName attributes, so its
    /// keys follow the serializer's naming policy, unlike the rule banner above.
    /// </summary>
    public sealed class BattleSandboxResourceEntryDto
    {
        public string Name { get; set; } = string.Empty;
        public int Cap { get; set; }
    }

    /// <summary>仅兵推演沙盒 目录请求 DTO。</summary>
    public sealed class BattleSandboxCatalogRequestDto
    {
        /// <summary>
        /// The initializer runs before deserialization fills properties, so a request body that
        /// omits this field still asks for passive entries.
        /// </summary>
        public bool IncludePassive { get; set; } = true;
    }

    /// <summary>仅兵推演沙盒 目录响应 DTO。</summary>
    public sealed class BattleSandboxCatalogResponseDto
    {
        public bool Success { get; set; }
        public string? Reason { get; set; }
        public string? SessionId { get; set; }
        public BattleSessionSnapshotDto? Snapshot { get; set; }
        /// <summary>
        /// These collections start empty rather than null, so a failed response still serializes as
        /// empty arrays, unless the JSON explicitly sets them to null.
        /// </summary>
        public List<BattleSandboxSkillEntryDto> Skills { get; set; } = new();
        public List<BattleSandboxStatusEntryDto> Statuses { get; set; } = new();
        public List<string> Resources { get; set; } = new();
        public List<BattleSandboxResourceEntryDto> ResourceEntries { get; set; } = new();
        /// <summary>
        /// Outer keys are ints, which System.Text.Json writes as JSON property-name strings (for
        /// example "3"). Each inner map goes from a resource name to its value.
        /// </summary>
        public Dictionary<int, Dictionary<string, int>> UnitResources { get; set; } = new();
    }

    /// <summary>仅兵推演沙盒 指令请求 DTO。</summary>
    public sealed class BattleSandboxCommandRequestDto
    {
        /// <summary>
        /// Unlike the action request, the session id here is nullable, so a request can omit it
        /// entirely.
        /// </summary>
        public string? SessionId { get; set; }
        /// <summary>Set/SetCapacity/AddStatus/RemoveStatus/SetStatusField 的目标 unitNumber。</summary>
        public int UnitNumber { get; set; }
        /// <summary>唯一目标身份。UnitNumber 只是 grouping/order，不得作为独立定位键。</summary>
        public string? UnitInstanceId { get; set; }
        /// <summary>
        /// Kept separate from UnitNumber so one command can name both an acting unit and a target.
        /// </summary>
        public int TargetUnitNumber { get; set; }
        /// <summary>
        /// These stat fields are nullable so a command can leave a value out (null) instead of
        /// sending 0, which would be a real value.
        /// </summary>
        public int? Hp { get; set; }
        public int? MaxHp { get; set; }
        /// <summary>MaxHp 写入的最终上限。</summary>
        public int? TrueMaxHp { get; set; }
        public int? Mp { get; set; }
        public int? MaxMp { get; set; }
        public int? Rage { get; set; }
        public string? ResourceName { get; set; }
        public int? ResourceValue { get; set; }
        /// <summary>快捷 MP 动作模式：AddAllUnitResources（全单位）/ AddOwnResource（发起者）/
        /// ClearCurrentTargetResource（当前目标）。</summary>
        public string? QuickMode { get; set; }
        public string? SkillId { get; set; }
        public string? StatusName { get; set; }
        public int? DurationTurns { get; set; }

        /// <summary>
        /// Defaults to an empty string, so a request with no action reads as "" rather than null.
        /// </summary>
        public string Action { get; set; } = string.Empty;
        public PresentationViewContext? PresentationView { get; set; }
    }

    /// <summary>战斗会话开始请求 DTO</summary>
    public sealed class BattleSessionStartRequestDto
    {
        public int MapId { get; set; }
        public int OriginTileX { get; set; }
        public int OriginTileY { get; set; }
        public int OriginFacing { get; set; }
        public string? LeadMonsterName { get; set; }
        public int LeadMonsterLevel { get; set; }
        /// <summary>战斗类型编码。</summary>
        public int BattleType { get; set; }
        public string? EncounterId { get; set; }
        /// <summary>
        /// Nullable so "no tier chosen" can be told apart from tier 0. Seed and the counts below
        /// are plain ints and read as 0 when missing.
        /// </summary>
        public int? ChosenTier { get; set; }
        public int Seed { get; set; }
        /// <summary>练习模式标记。</summary>
        public bool PracticeMode { get; set; }
        /// <summary>练习模式可选参数——对面木桩数量。</summary>
        public int PracticeDummyCount { get; set; }
    }

    /// <summary>战斗会话开始响应 DTO</summary>
    public sealed class BattleSessionStartResponseDto
    {
        public bool Success { get; set; }
        public string? Reason { get; set; }
        /// <summary>
        /// Defaults to empty even on failure, so readers should check Success before using the id.
        /// </summary>
        public string SessionId { get; set; } = string.Empty;
        public string RoomId { get; set; } = string.Empty;

        /// <summary>服务端权威布阵种子，客户端据此初始化自身战斗随机序列。</summary>
        public int BattleSeed { get; set; }

        public string? NextActorInstanceId { get; set; }
        public bool NextActorRequiresPlayerInput { get; set; }
        /// <summary>
        /// Declared as a long here and on the action and preview types. Any code that compares
        /// window numbers must keep the full 64-bit value.
        /// </summary>
        public long ActionWindowSeq { get; set; }
        public string? NextActorWindowKind { get; set; }
        /// <summary>
        /// Initialized empty so a start with no opening events serializes as [] instead of null.
        /// </summary>
        public List<BattleEventStream> InitialEventStreams { get; set; } = new();
        public BattleSessionSnapshotDto Snapshot { get; set; } = new();
        public List<SummonablePetDto> SummonablePets { get; set; } = new();
        public List<ItemSummaryData> BattleItems { get; set; } = new();
        public bool IsBattleEnded { get; set; }
        public string? Winner { get; set; }
        public bool MoreActionsPending { get; set; }

        /// <summary>
        /// Serialized through a custom converter instead of the default dictionary handling. With
        /// WhenWritingNull the key is left out of the JSON only when the value is null; an empty
        /// dictionary is still written as {}.
        /// </summary>
        [JsonPropertyName("actor_views")]
        [JsonConverter(typeof(PreserveKeyDictionaryConverter<ModelEntityViewDto>))]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Dictionary<string, ModelEntityViewDto>? ActorViews { get; set; }

        /// <summary>
        /// The same rule applies to each visual field below: a null value drops the JSON key
        /// entirely, so readers must treat a missing key as null.
        /// </summary>
        [JsonPropertyName("model_bindings")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<ModelBindingDto>? ModelBindings { get; set; }

        [JsonPropertyName("battle_visuals")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public BattleVisualBootstrapDto? BattleVisuals { get; set; }

        [JsonPropertyName("legacy_visuals")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public BattleLegacyVisualSliceDto? LegacyVisuals { get; set; }

        [JsonPropertyName("visual_snapshot")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public BattleVisualSnapshotDto? VisualSnapshot { get; set; }

        [JsonPropertyName("initial_presentation_errors")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<string>? InitialPresentationErrors { get; set; }
    }


    public sealed class SummonablePetDto
    {
        /// <summary>
        /// Identifies the pet with a long id, matching the 64-bit ids used for characters and item
        /// uids elsewhere in this file.
        /// </summary>
        public long PetId { get; set; }
        public int Level { get; set; }
        public bool IsMutated { get; set; }
        public bool IsAdvanced { get; set; }
        public int VariantColorIndex { get; set; }
        public int MengyingThemeId { get; set; }
        public int ChildJinyiShapeId { get; set; }
        public bool HasAccessory { get; set; }
        public int AccessoryColorIndex { get; set; }
        public int Lifespan { get; set; }
        public int Hp { get; set; }
        public int MaxHp { get; set; }

        public string AuthCode { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public string Kind { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to true, so a pet is summonable unless the producer sets this to false.
        /// RejectReasons then lists the causes.
        /// </summary>
        public bool CanSummon { get; set; } = true;
        public List<string> RejectReasons { get; set; } = new();

        /// <summary>Client-ready model view.</summary>
        [JsonPropertyName("model_view")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ModelEntityViewDto? ModelView { get; set; }
    }

    public static class JinChanTuning
    {
        /// <summary>
        /// Declared as const, so the values are copied into calling assemblies at compile time.
        /// Changing one means rebuilding those callers, not just this library.
        /// </summary>
        public const double LowDamagePct = 0.30;
        public const double HighDamagePct = 0.45;

        /// <summary>
        /// Tier 1 maps to LowDamagePct (0.30) and tier 2 to HighDamagePct (0.45). Any other tier,
        /// including 0, negative or 3+, returns 0 rather than throwing. Example: 1000 base gives
        /// 300 at tier 1, 450 at tier 2.
        /// </summary>
        public static double DamagePctForTier(int tier) => tier switch
        {
            1 => LowDamagePct,
            2 => HighDamagePct,
            _ => 0,
        };
    }

    /// <summary>战斗会话行动请求 DTO</summary>
    public sealed class BattleSessionActionRequestDto
    {
        public string SessionId { get; set; } = string.Empty;
        /// <summary>
        /// Should match the ActionWindowSeq from the latest start or action response for the same
        /// session.
        /// </summary>
        public long ActionWindowSeq { get; set; }
        public string ActorInstanceId { get; set; } = string.Empty;
        public string ActionType { get; set; } = string.Empty;
        public string? SkillId { get; set; }
        public string? TargetInstanceId { get; set; }
        public string? ItemId { get; set; }
        // 客户端请求语义字段：item_page_index/item_slot_index/item_uid，
        // 客户端选择的是当前物品面板上的第几页第几格。
        public int? ItemPageIndex { get; set; }
        /// <summary>
        /// Nullable like the page index, so a request that picks an item by id can leave both
        /// positions unset.
        /// </summary>
        public int? ItemSlotIndex { get; set; }
        public long? ItemUid { get; set; }
        public string? ClientActionId { get; set; }
        public PresentationViewContext? PresentationView { get; set; }
        /// <summary>
        /// A plain int, so a request without a slot sends 0.
        /// </summary>
        public int TargetSlot { get; set; }
        public bool IsAuto { get; set; }
        public bool IsStep { get; set; }
        public bool AutoResolve { get; set; }
        public bool ResumeReady { get; set; }
        /// <summary>
        /// Null and an empty list are different JSON values: null writes "null" and an empty list
        /// writes [].
        /// </summary>
        public List<MultiCastEntryDto>? MultiCast { get; set; }
    }

    /// <summary>连续施法单条 DTO</summary>
    public sealed class MultiCastEntryDto
    {
        /// <summary>
        /// The target is nullable, but SkillId defaults to empty, so each entry always names a
        /// skill field even when it is blank.
        /// </summary>
        public string? TargetInstanceId { get; set; }
        public string SkillId { get; set; } = string.Empty;
    }

    /// <summary>战斗会话行动响应 DTO</summary>
    public sealed class BattleSessionActionResponseDto
    {
        public bool Success { get; set; }
        public string? Reason { get; set; }

        public List<BattleEventStream> EventStreams { get; set; } = new();
        public BattleSessionSnapshotDto Snapshot { get; set; } = new();
        public List<SummonablePetDto> SummonablePets { get; set; } = new();

        public string? NextActorInstanceId { get; set; }
        public bool NextActorRequiresPlayerInput { get; set; }
        public long ActionWindowSeq { get; set; }
        public string? NextActorWindowKind { get; set; }
        /// <summary>
        /// The only next-actor count that defaults to 1 instead of 0, so a response that never sets
        /// it still reports a single cast.
        /// </summary>
        public int NextActorMultiCastCount { get; set; } = 1;
        public bool IsBattleEnded { get; set; }
        public string? Winner { get; set; }
        public bool MoreActionsPending { get; set; }
        /// <summary>ActionTimeline 客户端多段动画方案。</summary>
        [JsonPropertyName("timeline")]
        public ActionTimeline? Timeline { get; set; }

        /// <summary>
        /// Unlike the visual fields below, Timeline and ActionScript have no ignore condition, so a
        /// null value is written as an explicit JSON null.
        /// </summary>
        [JsonPropertyName("action_script")]
        public ActionScript? ActionScript { get; set; }
        /// <summary>The runtime is waiting for content emitted by ActionScript.Events.</summary>
        [JsonPropertyName("content_waiting")]
        public bool ContentWaiting { get; set; }

        [JsonPropertyName("actor_views")]
        [JsonConverter(typeof(PreserveKeyDictionaryConverter<ModelEntityViewDto>))]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Dictionary<string, ModelEntityViewDto>? ActorViews { get; set; }
        
        [JsonPropertyName("model_bindings")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<ModelBindingDto>? ModelBindings { get; set; }
        
        [JsonPropertyName("battle_visuals")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public BattleVisualBootstrapDto? BattleVisuals { get; set; }
        
        [JsonPropertyName("legacy_visuals")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public BattleLegacyVisualSliceDto? LegacyVisuals { get; set; }
        
        [JsonPropertyName("visual_snapshot")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public BattleVisualSnapshotDto? VisualSnapshot { get; set; }

        [JsonPropertyName("initial_presentation_errors")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<string>? InitialPresentationErrors { get; set; }
        /// <summary>
        /// Has no JsonPropertyName, unlike the initial_presentation_errors list above, so its key
        /// follows the serializer's naming policy.
        /// </summary>
        public string? PresentationError { get; set; }

        /// <summary>
        /// Plain int status. It is written even when Settlement below is null and left out of the
        /// JSON.
        /// </summary>
        public int SettlementStatus { get; set; }
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public BattleSettlementSummaryDto? Settlement { get; set; }
        /// <summary>
        /// Initialized empty, so a response with no character changes serializes as [].
        /// </summary>
        public List<BattleCharResultDto> UpdatedCharacters { get; set; } = new();

        /// <summary>客户端 ActionTimeline 重放锚点（不进 wire）。</summary>
        [JsonIgnore]
        public Dictionary<int, HashSet<string>>? ActionInfoGroupsSnapshot { get; set; }
    }

    public sealed class BattleActionBarPreviewRequestDto
    {
        public string SessionId { get; set; } = string.Empty;
        public long ActionWindowSeq { get; set; }
        /// <summary>
        /// Echoed back in the preview response so the client can match replies to queries.
        /// </summary>
        public long QuerySeq { get; set; }
        public string ActorInstanceId { get; set; } = string.Empty;
        public string ActionType { get; set; } = string.Empty;
        public string? SkillId { get; set; }
        public string? TargetInstanceId { get; set; }
        public string? ItemId { get; set; }
        public List<MultiCastEntryDto>? MultiCast { get; set; }
    }

    public sealed class BattleActionBarPreviewEntryDto
    {
        public string UnitName { get; set; } = string.Empty;
        public int UnitNumber { get; set; }
        public int Side { get; set; }
        /// <summary>
        /// Ratios are floats, and PredictedDeltaPct is a separate float instead of being derived
        /// here, so the producer must keep all three consistent.
        /// </summary>
        public float CurrentRatio { get; set; }
        public float PredictedRatio { get; set; }
        public int CurrentRank { get; set; }
        public int PredictedRank { get; set; }
        public float PredictedDeltaPct { get; set; }
        public string? ImmuneReason { get; set; }
        /// <summary>
        /// Nullable so "no multiplier applied" can be told apart from a multiplier of 0.
        /// </summary>
        public double? PushbackDrMultiplier { get; set; }
        public bool IsFrozen { get; set; }
    }

    public sealed class BattleActionBarPreviewResponseDto
    {
        /// <summary>true 表示预览计算成功。</summary>
        public bool Success { get; set; }
        public string? Reason { get; set; }
        public long ActionWindowSeq { get; set; }
        /// <summary>请求原样回显，供客户端丢弃乱序返回的旧预览。</summary>
        public long QuerySeq { get; set; }
        /// <summary>估计计算标识。</summary>
        public bool IsUncertain { get; set; }
        /// <summary>
        /// Nullable text that goes with IsUncertain. Entries stays an empty list unless the
        /// producer fills it.
        /// </summary>
        public string? UncertainReason { get; set; }
        public List<BattleActionBarPreviewEntryDto> Entries { get; set; } = new();
    }





    /// <summary>战斗会话退出请求 DTO</summary>
    public sealed class BattleSessionExitRequestDto
    {
        public string SessionId { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to "PlayerExit", so an exit request without a reason still carries that value.
        /// </summary>
        public string Reason { get; set; } = "PlayerExit";
    }

    /// <summary>战斗会话退出响应 DTO</summary>
    public sealed class BattleSessionExitResponseDto
    {
        /// <summary>
        /// Uses the same settlement fields as the action response, so a client can handle
        /// settlement from either reply with one code path.
        /// </summary>
        public bool Success { get; set; }
        public string? Reason { get; set; }
        public int SettlementStatus { get; set; }
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public BattleSettlementSummaryDto? Settlement { get; set; }
        public List<BattleCharResultDto> UpdatedCharacters { get; set; } = new();
    }



    /// <summary>战斗角色结算结果 DTO</summary>
    public sealed class BattleCharResultDto
    {
        /// <summary>
        /// CharacterId and Exp are longs while the stats are ints, so experience can grow past the
        /// 32-bit range.
        /// </summary>
        public long CharacterId { get; set; }
        public int Hp { get; set; }
        public int Mp { get; set; }
        public int Rage { get; set; }
        public int HpCap { get; set; }
        public long Exp { get; set; }
    }

    /// <summary>战斗会话快照 DTO</summary>
    public sealed class BattleSessionSnapshotDto
    {
        /// <summary>战斗类型编码。</summary>
        public int BattleType { get; set; }

        /// <summary>不可逃跑标记。</summary>
        public bool ForbidEscape { get; set; }

        /// <summary>战斗类别。</summary>
        public int BattleCategory { get; set; }
        /// <summary>当前回合。</summary>
        public int CurrentRound { get; set; }
        /// <summary>TickCount 计数器。</summary>
        public int TickCount { get; set; }
        /// <summary>战斗是否夜战。</summary>
        public bool IsNight { get; set; }
        /// <summary>阵法等级（玩家侧 / 敌方侧）。</summary>
        public int FormationSide1Level { get; set; }
        /// <summary>
        /// The side-2 level counterpart of FormationSide1Level. Both default to 0 when absent.
        /// </summary>
        public int FormationSide2Level { get; set; }
        /// <summary>玩家阵型名。</summary>
        public string FormationSide1 { get; set; } = "普通";
        /// <summary>敌方阵型名。</summary>
        public string FormationSide2 { get; set; } = "普通";
        /// <summary>阵型展示摘要。</summary>
        public FormationSummaryDto? FormationSummary { get; set; }
        /// <summary>
        /// Initialized empty, so a snapshot with no units serializes as [].
        /// </summary>
        public List<BattleSessionUnitDto> Units { get; set; } = new();
        /// <summary>
        /// Both resume maps are nullable and keyed by int. Their keys are written as JSON strings,
        /// and null means no resume data was sent.
        /// </summary>
        public Dictionary<int, float>? ResumeActionBars { get; set; }
        public Dictionary<int, int>? ResumeActionCounts { get; set; }
    }

    /// <summary>
    /// 阵型展示摘要：服务端纯数据派发，客户端仅据此展示。
    /// </summary>
    public sealed class FormationSummaryDto
    {
        /// <summary>
        /// Each side's summary is nullable, so a summary may describe only one side.
        /// </summary>
        public FormationSideSummaryDto? Side1 { get; set; }
        public FormationSideSummaryDto? Side2 { get; set; }
        /// <summary>属性表头。</summary>
        public List<string> AttrHeaders { get; set; } = new();
    }

    public sealed class FormationSideSummaryDto
    {
        /// <summary>
        /// FormationName defaults to the same "普通" value that the snapshot uses for both sides.
        /// </summary>
        public int FormationLevel { get; set; }
        public string FormationName { get; set; } = "普通";
        /// <summary>克制关系编码。</summary>
        public int CounterRelation { get; set; }
        /// <summary>克制文本。</summary>
        public string CounterText { get; set; } = string.Empty;
        /// <summary>
        /// Initialized empty, so a side with no slot bonuses serializes as [].
        /// </summary>
        public List<FormationSlotBuffRowDto> SlotRows { get; set; } = new();
    }

    /// <summary>阵位加成行。</summary>
    public sealed class FormationSlotBuffRowDto
    {
        /// <summary>展示序号（1-based）。</summary>
        public int Position { get; set; }
        /// <summary>各项属性文本段（空串=无加成）。</summary>
        public List<string> AttrTexts { get; set; } = new();
    }


    /// <summary>战斗会话状态效果 DTO</summary>
    public sealed class BattleSessionStatusDto
    {
        /// <summary>
        /// Defaults to an empty string, so a status without a name reads as "" and not null.
        /// </summary>
        public string Name { get; set; } = "";
        public int RemainingDuration { get; set; }
        /// <summary>
        /// Uses the DurationMode enum from the status namespace. Its JSON form depends on the
        /// converters the serializer is configured with.
        /// </summary>
        public DurationMode DurationMode { get; set; }
        public int Layer { get; set; }
        public bool Permanent { get; set; }
        public int ShieldValue { get; set; }
        public int SourceSkillId { get; set; }
        public bool Cp { get; set; }

        /// <summary>
        /// Values are kept as raw JsonElement rather than typed fields. Readers should check
        /// ValueKind before calling accessors such as GetInt32, which throw when the element is of
        /// another kind.
        /// </summary>
        public Dictionary<string, JsonElement> Fields { get; set; } = new();
    }
}
