using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ProgressionProcess
{
    /// <summary>
    /// 水闸破境系统总配置对象。
    /// </summary>
    public sealed record LevelGateConfigDocument(
        [property: JsonPropertyName("schema_version")] string SchemaVersion,
        [property: JsonPropertyName("stage3_max_active_cap")] int Stage3MaxActiveCap,
        [property: JsonPropertyName("default_overflow_exp_cap_multiplier")] double DefaultOverflowExpCapMultiplier,
        [property: JsonPropertyName("gates")] IReadOnlyList<LevelGateDefinition> Gates);

    /// <summary>
    /// 单座水闸定义。
    /// </summary>
    public sealed record LevelGateDefinition(
        [property: JsonPropertyName("gate_index")] int GateIndex,
        [property: JsonPropertyName("cap_level")] int CapLevel,
        [property: JsonPropertyName("next_cap_level")] int NextCapLevel,
        [property: JsonPropertyName("realm_name_zh")] string RealmNameZh,
        [property: JsonPropertyName("is_active_in_stage3")] bool IsActiveInStage3,
        [property: JsonPropertyName("required_story_flag")] string RequiredStoryFlag,
        [property: JsonPropertyName("required_boss_or_quest_id")] string RequiredBossOrQuestId,
        [property: JsonPropertyName("overflow_exp_cap_multiplier")] double OverflowExpCapMultiplier,
        [property: JsonPropertyName("unlocked_permissions")] IReadOnlyList<string> UnlockedPermissions,
        [property: JsonPropertyName("description_zh")] string DescriptionZh);

    /// <summary>
    /// dotnet 侧水闸经验判定结果。
    /// </summary>
    public sealed record LevelGateExpEvaluationResult(
        int OldLevel,
        int NewLevel,
        long OldExp,
        long NewCurrentExp,
        long OldOverflowReservoirExp,
        long NewOverflowReservoirExp,
        long AbsorbedExpAmount,
        long DroppedExpAmount,
        long MaxAllowedReservoirExp,
        bool CapBlockTriggered,
        int CurrentGateCapLevel,
        string PendingGateFlag);

    /// <summary>
    /// 破闸操作业务返回 DTO。
    /// </summary>
    public sealed record LevelGateBreakthroughResult(
        bool IsBreakthroughSuccess,
        string FailReasonCode,
        string SystemMessageZh,
        int BrokenGateCapLevel,
        int NewCurrentCapLevel,
        string RealmNameZh,
        long AbsorbedReservoirExpAmount,
        int NewCharacterLevel,
        long NewCharacterCurrentExp,
        IReadOnlyList<string> NewlyUnlockedPermissions);
}
