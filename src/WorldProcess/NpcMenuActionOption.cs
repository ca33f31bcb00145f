using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.WorldProcess;

/// <summary>
/// NPC 交互菜单选项（页面专属 / 基础服务 / 外部注入）
/// </summary>
public sealed class NpcMenuActionOption
{
    // 去重键；为空时按 Label 去重
    [JsonPropertyName("option_id")]
    public string OptionId { get; set; } = string.Empty;

    [JsonPropertyName("label")]
    public string Label { get; set; } = string.Empty;

    // 来源：quest / conditional / service / idle
    [JsonPropertyName("source_kind")]
    public string? SourceKind { get; set; }

    [JsonPropertyName("priority")]
    public int Priority { get; set; }

    // 选项自身的可见条件；null 恒通过
    [JsonPropertyName("condition")]
    public PlayerFactPredicate? Condition { get; set; }
}
