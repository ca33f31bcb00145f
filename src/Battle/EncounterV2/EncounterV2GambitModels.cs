/*
 * Defines the JSON-mapped gambit rule and profile records, plus the mutable per-unit and per-room
 * state kept during an encounter V2 battle. GambitRule and GambitProfile take their snake_case
 * keys from JsonPropertyName, and the initializer defaults apply whenever a key is absent.
 * RoomEncounterV2State holds the mechanism flags and wave counters for an encounter.
 * ResetPerWaveMechanismState clears only the per-wave part of that state, while the cumulative
 * counters carry across waves. NeutralProtectedCheckResult is an immutable snapshot of one
 * protected-unit check.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>
/// 单条业火联动规则（对齐 <c>battle_encounter_gambit_rules.rule_json</c>）。
/// </summary>
public sealed record GambitRule
{
    [JsonPropertyName("rule_id")]
    public string RuleId { get; init; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to 10 when the rule JSON omits priority.
    /// </summary>
    [JsonPropertyName("priority")]
    public int Priority { get; init; } = 10;

    /// <summary>
    /// Defaults to 100 when the rule JSON omits weight.
    /// </summary>
    [JsonPropertyName("weight")]
    public int Weight { get; init; } = 100;

    /// <summary>
    /// Condition and Action start as fresh instances, so a rule missing these keys still has
    /// non-null objects.
    /// </summary>
    [JsonPropertyName("condition")]
    public GambitCondition Condition { get; init; } = new();

    [JsonPropertyName("action")]
    public GambitActionSpec Action { get; init; } = new();
}

/// <summary>
/// 描述可以挑选一个盟友目标执行技能的业火联动配置。
/// </summary>
public sealed record GambitProfile
{
    [JsonPropertyName("profile_id")]
    public string ProfileId { get; init; } = string.Empty;

    [JsonPropertyName("display_name")]
    public string DisplayName { get; init; } = string.Empty;

    [JsonPropertyName("description")]
    public string Description { get; init; } = string.Empty;

    /// <summary>
    /// With no rules key this stays an empty list, and the profile still carries FallbackAction.
    /// </summary>
    [JsonPropertyName("rules")]
    public List<GambitRule> Rules { get; init; } = [];

    /// <summary>
    /// If the JSON supplies fallback_action, the deserializer replaces this whole object, so none
    /// of these default fields survive.
    /// </summary>
    [JsonPropertyName("fallback_action")]
    public GambitActionSpec FallbackAction { get; init; } = new()
    {
        ActionType = GambitActionType.NormalAttack,
        SkillId = "普通攻击",
        TargetSide = GambitTargetSide.Enemy,
        TargetPolicy = GambitTargetPolicy.LowestHp,
    };
}

/// <summary>
/// 战斗内单位的 V2 附加元数据：业火联动冷却、机制标记等。
/// </summary>
public sealed class UnitEncounterV2Metadata
{
    public int SlotIndex { get; init; }

    public int PetTemplateId { get; init; }

    public string UnitTemplateId { get; init; } = string.Empty;

    public string ArchetypeId { get; init; } = string.Empty;

    public SlotRole Role { get; init; } = SlotRole.Normal;

    /// <summary>
    /// Stays empty when the unit has no gambit profile assigned.
    /// </summary>
    public string GambitProfileId { get; init; } = string.Empty;

    /// <summary>
    /// 记录单条规则在本场战斗中被触发的次数，用于实现 <c>once</c> / <c>max_casts</c>。
    /// </summary>
    public Dictionary<string, int> RuleCastCounts { get; } = new(StringComparer.OrdinalIgnoreCase);
}

/// <summary>
/// 房间级 V2 战斗状态，按房间存放在 <see cref="GambitRuleEvaluator.GetOrCreateRoomState"/> 的弱表中。
/// </summary>
public sealed class RoomEncounterV2State
{
    public string EncounterId { get; set; } = string.Empty;

    public string SourceTag { get; set; } = string.Empty;

    /// <summary>
    /// 来自 <c>battle_encounter_spawn_groups.group_id</c>，用于博物馆采样计入正确刷怪组（与收集链任务条目对齐）。
    /// </summary>
    public string? SpawnGroupId { get; set; }

    public EncounterBattleRulesV2 BattleRules { get; set; } = new();

    public List<string> CapturedPetTemplateIds { get; } = [];

    /// <summary>
    /// Instance IDs are compared ordinally and case-sensitively, unlike the case-insensitive rule
    /// keys in RuleCastCounts.
    /// </summary>
    public Dictionary<string, UnitEncounterV2Metadata> UnitsByInstanceId { get; } =
        new(StringComparer.Ordinal);

    // ---------- 剔骨妖 ----------

    public string? FocusTargetInstanceId { get; set; }

    /// <summary>
    /// Not cleared by ResetPerWaveMechanismState, so the focus target and its round persist across
    /// waves.
    /// </summary>
    public int FocusTargetRound { get; set; }

    // ---------- 双头流刃精 ----------

    public bool MechanismInitialized { get; set; }

    /// <summary>
    /// Reset to 0 at each wave boundary by ResetPerWaveMechanismState.
    /// </summary>
    public int LastHookRound { get; set; }

    public string? TrueBodyUnitInstanceId { get; set; }

    public bool TrueBodyDefeated { get; set; }

    // ---------- 古树镜潭 ----------

    public int CurrentWave { get; set; } = 1;

    /// <summary>
    /// The 0.1 default is kept across waves, because the per-wave reset does not touch it.
    /// </summary>
    public double WaveHealRatio { get; set; } = 0.1;

    public HashSet<string> AppliedBubbleKeys { get; } = new(StringComparer.Ordinal);

    /// <summary>
    /// Cleared at each wave boundary.
    /// </summary>
    public Dictionary<string, int> TwinDeathRoundsByInstanceId { get; } =
        new(StringComparer.Ordinal);

    public HashSet<string> TurnEndSeenUnitsInRound { get; } = new(StringComparer.Ordinal);

    /// <summary>
    /// 记录本场战斗已确认不再需要继续掉落的波次敌人实例 ID。
    /// 玩家侧实例永远不应被放入该集合。
    /// </summary>
    public HashSet<string> RetiredWaveEnemyInstanceIds { get; } = new(StringComparer.Ordinal);

    /// <summary>
    /// Cleared at each wave boundary together with the other mechanism flags.
    /// </summary>
    public bool MechanismEscaped { get; set; }

    /// <summary>
    /// 节点 7 古树镜潭：第三波（最后一波）强化包开关。
    /// 当接续战 action 的 <c>args.strengthenLastWave</c> 为 <c>true</c> 时开启。
    /// </summary>
    public bool BonusLootBag { get; set; }

    /// <summary>已经通过 Wave 真正推进并完成补给切换的波次数。</summary>
    public int ClearedWaves { get; set; }

    /// <summary>遭遇配置声明的最大波次数；用于区分普通战斗与“打一波进背包”的接续战。</summary>
    public int MaxWaves { get; set; }

    // --- 累计 Round（避免跨波 NextRound 重置后回合数被 ResetPerWaveMechanismState 归零）---
    // 约定：累计 Round = PriorWavesRounds + max(1, room.CurrentRound ?? 1)。
    public int MaxTotalRounds { get; set; }
    /// <summary>
    /// Worked example: with 7 rounds from earlier waves and CurrentRound 3, the total is 10. A null
    /// room, a null round or a round of 0 all count as 1, giving 8.
    /// </summary>
    public int PriorWavesRounds { get; set; }

    /// <summary>全灭后做的安全 settle（容忍 owner 死亡导致的条件判定跳过）。</summary>
    public bool SafeWipeSettle { get; set; }

    /// <summary>第 5 节点专用累计波次奖励挡位（脑虚/简单/低难/中难/高难/难上难）。</summary>
    public string? WaveRewardTierCode { get; set; }

    /// <summary>兼容别名：节点 11 继续战斗时记录，节点 5 结算时由此取奖励挡位。</summary>
    public object? ContinuousWaveContext { get; set; }

    /// <summary>
    /// Not part of the per-wave reset.
    /// </summary>
    public bool RoundEndHookAttached { get; set; }

    // --- 中途退出贡献 ---
    public DateTimeOffset? BattleStartedUtc { get; set; }
    /// <summary>
    /// Defaults to 0.
    /// </summary>
    public int ElapsedSecondsOverride { get; set; }
    public bool RoundAdvancedByMechanismHook { get; set; }

    /// <summary>
    /// Math.Max keeps the current-wave contribution at least 1.
    /// </summary>
    public int GetTotalCumulativeRound(BattleProcess.Entities.BattleRoom? room) =>
        PriorWavesRounds + Math.Max(1, room?.CurrentRound ?? 1);

    /// <summary>
    /// Leaves CurrentWave, ClearedWaves, PriorWavesRounds, captured IDs, retired enemy IDs and unit
    /// metadata untouched. The caller must advance those counters separately when moving to a new
    /// wave.
    /// </summary>
    public void ResetPerWaveMechanismState()
    {
        MechanismInitialized = false;
        LastHookRound = 0;
        TrueBodyUnitInstanceId = null;
        TrueBodyDefeated = false;
        MechanismEscaped = false;
        AppliedBubbleKeys.Clear();
        TwinDeathRoundsByInstanceId.Clear();
        TurnEndSeenUnitsInRound.Clear();
        RoundAdvancedByMechanismHook = false;
    }
}

/// <summary>
/// <see cref="NeutralProtectedCheckResult"/> 记录中立受保护机制的检查结果。
/// </summary>
public sealed record NeutralProtectedCheckResult(
    bool HasProtectedUnits,
    bool ShouldTriggerImmediateAllyWin,
    int SurvivedProtectedUnitCount,
    int AliveHostileEnemyCount,
    IReadOnlyList<string> BonusTags);
