/*
 * Holds the System.Text.Json models for NPC data, using snake_case property names. A profile holds
 * the default appearance, an interaction distance, a list of pages and base service options. Each
 * page carries a mode, optional overrides, a priority, a condition and its own options.
 * PlayerFactPredicate holds the conditions that TriStateNpcEvaluator checks against player facts;
 * the evaluator skips any field left null or blank.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.WorldProcess;

/// <summary>
/// NPC 侧玩家事实查询条件
/// 用于在执行引擎中对请求玩家进行静态谓词查询
/// </summary>
public sealed class PlayerFactPredicate
{
    // 等级区间（例如 {"min_level": 30, "max_level": 50}）
    [JsonPropertyName("min_level")]
    public int? MinLevel { get; set; }

    /// <summary>
    /// Inclusive upper bound, compared against the team average level or the player level.
    /// </summary>
    [JsonPropertyName("max_level")]
    public int? MaxLevel { get; set; }

    // 门派归属（例如仅金银台弟子可见）
    [JsonPropertyName("required_faction_id")]
    public int? RequiredFactionId { get; set; }

    // 转生阶段门槛
    [JsonPropertyName("min_reincarnation")]
    public int? MinReincarnation { get; set; }

    // 状态标记：必须存在 / 必须不存在
    [JsonPropertyName("required_flag")]
    public string? RequiredFlag { get; set; }

    /// <summary>
    /// Fails the check when this flag fact is true; an absent flag counts as not set.
    /// </summary>
    [JsonPropertyName("forbid_flag")]
    public string? ForbidFlag { get; set; }

    // 任务锁：进行中任务 / 已完成任务
    [JsonPropertyName("required_active_quest")]
    public string? RequiredActiveQuest { get; set; }

    /// <summary>
    /// Looked up as the fact "quest.completed:" followed by this id.
    /// </summary>
    [JsonPropertyName("required_completed_quest")]
    public string? RequiredCompletedQuest { get; set; }

    /// <summary>
    /// Fails the check if the quest's completed fact is true.
    /// </summary>
    [JsonPropertyName("forbid_completed_quest")]
    public string? ForbidCompletedQuest { get; set; }

    // 物品持有锁
    [JsonPropertyName("required_item_id")]
    public int? RequiredItemId { get; set; }

    /// <summary>
    /// Read only when RequiredItemId is set; values below 1 are treated as 1.
    /// </summary>
    [JsonPropertyName("required_item_count")]
    public int RequiredItemCount { get; set; } = 1;

    // 局部计数器条件
    [JsonPropertyName("counter_key")]
    public string? CounterKey { get; set; }

    /// <summary>
    /// Inclusive bounds on the counter named by CounterKey; a missing counter counts as 0.
    /// </summary>
    [JsonPropertyName("counter_min")]
    public long? CounterMin { get; set; }

    [JsonPropertyName("counter_max")]
    public long? CounterMax { get; set; }

    // 布尔表达式条件
    [JsonPropertyName("expression")]
    public string? Expression { get; set; }
}

/// <summary>
/// NPC 三态静态资料模型
/// </summary>
public sealed class TriStateNpcProfile
{
    // NPC 底座标识
    [JsonPropertyName("npc_id")]
    public string NpcId { get; set; } = string.Empty;

    // 基础外观底座
    [JsonPropertyName("default_name")]
    public string DefaultName { get; set; } = string.Empty;

    /// <summary>
    /// Used whenever the winning page's ModelOverride is blank.
    /// </summary>
    [JsonPropertyName("default_model")]
    public string DefaultModel { get; set; } = string.Empty;

    /// <summary>
    /// Replaced whenever a page's TitleOverride is non-null, even if it is empty.
    /// </summary>
    [JsonPropertyName("default_title")]
    public string DefaultTitle { get; set; } = string.Empty;

    /// <summary>
    /// A value of zero or less is replaced by the evaluator's default of 400.
    /// </summary>
    [JsonPropertyName("interaction_distance")]
    public float InteractionDistance { get; set; } = 400f;

    // 所有可能的形态页面（例如：闲聊、主线专属、黑市专属）
    [JsonPropertyName("pages")]
    public List<TriStateNpcPage> Pages { get; set; } = new();

    // 无条件附着的通用服务选项（如：购买回魂丹、存取物品）
    [JsonPropertyName("base_service_options")]
    public List<NpcMenuActionOption> BaseServiceOptions { get; set; } = new();
}

/// <summary>
/// NPC 形态页面
/// </summary>
public sealed class TriStateNpcPage
{
    /// <summary>
    /// Reported as ActivePageId when this page wins.
    /// </summary>
    [JsonPropertyName("page_id")]
    public string PageId { get; set; } = string.Empty;

    // 形态模式：Idle / Quest / Conditional
    [JsonPropertyName("mode")]
    public TriStateNpcMode Mode { get; set; } = TriStateNpcMode.Idle;

    // 动态属性覆写（null 代表继承底座默认值）
    [JsonPropertyName("display_name_override")]
    public string? DisplayNameOverride { get; set; }

    /// <summary>
    /// A blank value counts as no override.
    /// </summary>
    [JsonPropertyName("model_override")]
    public string? ModelOverride { get; set; }

    /// <summary>
    /// Unlike the name and model, an empty string here still overrides.
    /// </summary>
    [JsonPropertyName("title_override")]
    public string? TitleOverride { get; set; }

    /// <summary>
    /// Coordinates and facing are passed into the view unchanged.
    /// </summary>
    [JsonPropertyName("x_override")]
    public double? XOverride { get; set; }

    [JsonPropertyName("y_override")]
    public double? YOverride { get; set; }

    [JsonPropertyName("direction_override")]
    public int? DirectionOverride { get; set; }

    [JsonPropertyName("heading_override")]
    public int? HeadingOverride { get; set; }

    /// <summary>
    /// Visibility and interactability are taken only from the winning page.
    /// </summary>
    [JsonPropertyName("visible")]
    public bool Visible { get; set; } = true;

    [JsonPropertyName("interactable")]
    public bool Interactable { get; set; } = true;

    // 页面排序优先级
    [JsonPropertyName("priority")]
    public int Priority { get; set; } = 0;

    // 这里的谓词由 TriStateNpcEvaluator 评估
    [JsonPropertyName("condition")]
    public PlayerFactPredicate? Condition { get; set; }

    // 生效后的对话正文
    [JsonPropertyName("greeting_text")]
    public string? GreetingText { get; set; }

    // 本形态页附带的交互选项
    [JsonPropertyName("options")]
    public List<NpcMenuActionOption>? Options { get; set; }
}
