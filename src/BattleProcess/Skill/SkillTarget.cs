using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Skill;

/// <summary>技能目标块 · skill.json strict 12 字段之一 · 沿 RoundEngine.validTargets L7636-7660</summary>
public class SkillTarget
{
    /// <summary>类型 · 单体/群体/全敌方/全友方</summary>
    [JsonPropertyName("类型")] public string TargetType { get; set; } = string.Empty;

    /// <summary>数量 · count</summary>
    [JsonPropertyName("数量")] public int Count { get; set; }

    /// <summary>是否全 target · 全敌方/全友方 XOR 单体/群体</summary>
    [JsonIgnore]
    public bool IsFullTarget => TargetType == "全敌方" || TargetType == "全友方";

    /// <summary>敌我 · 对敌/对我/敌我</summary>
    [JsonPropertyName("敌我")] public string Side { get; set; } = string.Empty;

    /// <summary>重复攻击 · 沿 L7649</summary>
    [JsonPropertyName("重复攻击")] public bool Repeatable { get; set; }

    /// <summary>多目标模式</summary>
    [JsonPropertyName("多目标模式")] public string? MultiTargetMode { get; set; }

    /// <summary>目标公式 · fold 0/16</summary>
    [JsonPropertyName("目标公式")] public string TargetFormula { get; set; } = string.Empty;

    /// <summary>目标筛选 · 沿 L7655</summary>
    [JsonPropertyName("目标筛选")] public string TargetFilter { get; set; } = string.Empty;

    /// <summary>选取策略 · 沿 L7651 排序键/方向</summary>
    [JsonPropertyName("选取策略")] public TargetSelectionStrategy? SelectionStrategy { get; set; }
}

/// <summary>目标选取策略 · skill.json extension · 沿 L7651</summary>
public sealed class TargetSelectionStrategy
{
    /// <summary>必选 · user_selected/auto</summary>
    [JsonPropertyName("必选")] public string Mandatory { get; set; } = "user_selected";

    /// <summary>排序键 · speed/level/hp 等</summary>
    [JsonPropertyName("排序键")] public string SortKey { get; set; } = "speed";

    /// <summary>排序方向 · desc/asc</summary>
    [JsonPropertyName("排序方向")] public string SortDirection { get; set; } = "desc";

    /// <summary>排除条件 · 沿目标客户端判据</summary>
    [JsonPropertyName("排除条件")] public List<string> ExcludeConditions { get; set; } = new();
}
