/*
 * Defines two JSON-mapped records for an enemy gambit. GambitCondition says when the gambit may
 * fire, and GambitActionSpec says what it does. In GambitCondition, each nullable field left as
 * null adds no check. The bool flags default to false, and each one adds its requirement only when
 * set to true. Set conditions combine with AND, so an empty condition object places no
 * restriction. A spec with no JSON fields becomes a Skill action with an empty SkillId, using the
 * Enemy side and the RandomAlive policy.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Battle.EncounterV2
{
    /// <summary>
    /// 赌徒发动条件。
    ///
    /// 所有字段可空/默认值；null 表示不检查该条件。
    /// 多个条件之间是 AND 关系。
    /// </summary>
    public sealed record GambitCondition
    {
        /// <summary>
        /// This is a plain bool rather than a nullable field, so an omitted value reads as false
        /// and the round check is off.
        /// </summary>
        [JsonPropertyName("only_first_round")]
        public bool OnlyFirstRound { get; init; }

        [JsonPropertyName("every_n_rounds")]
        public int? EveryNRounds { get; init; }

        /// <summary>
        /// MinRound and MaxRound are independent nullables, so either bound can stay open. For
        /// example, setting only MinRound = 3 leaves no upper round limit.
        /// </summary>
        [JsonPropertyName("min_round")]
        public int? MinRound { get; init; }

        [JsonPropertyName("max_round")]
        public int? MaxRound { get; init; }

        /// <summary>
        /// SelfHpPctBelow and SelfHpPctAbove can both be set, which bounds the user's own HP
        /// percentage from two sides.
        /// </summary>
        [JsonPropertyName("self_hp_pct_below")]
        public double? SelfHpPctBelow { get; init; }

        [JsonPropertyName("self_hp_pct_above")]
        public double? SelfHpPctAbove { get; init; }

        [JsonPropertyName("ally_hp_pct_below")]
        public double? AllyHpPctBelow { get; init; }

        [JsonPropertyName("boss_hp_pct_below")]
        public double? BossHpPctBelow { get; init; }

        [JsonPropertyName("min_dead_ally_count")]
        public int? MinDeadAllyCount { get; init; }

        [JsonPropertyName("require_dead_boss")]
        public bool RequireDeadBoss { get; init; }

        [JsonPropertyName("min_sealed_ally_count")]
        public int? MinSealedAllyCount { get; init; }

        /// <summary>
        /// 如果设置，要求存活敌人数 &gt;= 此值（否则不触发）。
        /// </summary>
        [JsonPropertyName("min_alive_enemy_count")]
        public int? MinAliveEnemyCount { get; init; }

        /// <summary>
        /// 要求存在 TeamFocusReminiscence（队唤同心）标记。
        /// true 时，只有存在有效的 TeamFocusReminiscence 才满足条件。
        /// </summary>
        [JsonPropertyName("require_team_focus_target")]
        public bool RequireTeamFocusTarget { get; init; }

        /// <summary>
        /// 赌徒单场战斗最大发动次数。
        /// 达到上限后赌徒停止发动。
        /// null 表示不限次数。
        /// </summary>
        [JsonPropertyName("max_casts_per_battle")]
        public int? MaxCastsPerBattle { get; init; }
    }

    /// <summary>赌徒动作规格</summary>
    public sealed record GambitActionSpec
    {
        /// <summary>
        /// Each initializer here applies only when its JSON property is missing. An explicit value
        /// from JSON overrides the default.
        /// </summary>
        [JsonPropertyName("action_type")]
        public GambitActionType ActionType { get; init; } = GambitActionType.Skill;

        [JsonPropertyName("skill_id")]
        public string SkillId { get; init; } = string.Empty;

        [JsonPropertyName("target_side")]
        public GambitTargetSide TargetSide { get; init; } = GambitTargetSide.Enemy;

        [JsonPropertyName("target_policy")]
        public GambitTargetPolicy TargetPolicy { get; init; } = GambitTargetPolicy.RandomAlive;

        [JsonPropertyName("sets_team_focus_mark")]
        public bool SetsTeamFocusMark { get; init; }
    }
}
