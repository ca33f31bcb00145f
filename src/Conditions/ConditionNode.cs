/*
 * Models one node of the JSON condition tree. A node can hold combinators (all, any, not) and
 * typed leaf predicates side by side. JsonExtensionData collects unknown properties, such as a
 * legacy op, into Extra. UsesWorldEnvironment walks the tree depth-first and stops at the first
 * time-of-day, night or weather field it finds.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>
/// 条件节点 v0.3 一元谓词版(spec §6.2.3 + §6.3.3)。
/// 未映射字段(如 <c>op</c>)保留在 <see cref="Extra"/> 中。
/// </summary>
public class ConditionNode
{
    // ---- 组合运算符 ----
    [JsonPropertyName("all")]
    public List<ConditionNode>? All { get; set; }

    [JsonPropertyName("any")]
    public List<ConditionNode>? Any { get; set; }

    [JsonPropertyName("not")]
    public ConditionNode? Not { get; set; }

    // ---- v0.3 一元谓词(op) · 替代方向判断 ----
    [JsonPropertyName("quest_status")]
    public QuestStatusPredicate? QuestStatus { get; set; }

    [JsonPropertyName("quest_ready")]
    public QuestReadyPredicate? QuestReady { get; set; }

    [JsonPropertyName("level")]
    public RangePredicate? Level { get; set; }

    [JsonPropertyName("has_item")]
    public HasItemPredicate? HasItem { get; set; }

    [JsonPropertyName("flag")]
    public FlagPredicate? Flag { get; set; }

    [JsonPropertyName("attr")]
    public AttrPredicate? Attr { get; set; }

    [JsonPropertyName("counter")]
    public CounterPredicate? Counter { get; set; }

    [JsonPropertyName("shichen_in")]
    public List<string>? ShichenIn { get; set; }

    [JsonPropertyName("is_night")]
    public bool? IsNight { get; set; }

    [JsonPropertyName("weather_in")]
    public List<int>? WeatherIn { get; set; }

    // ---- 向后兼容 ----
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }

    // ===================================================================
    // 系统环境谓词检测(spec §6.7.3)
    // ===================================================================

    /// <summary>
    /// 递归检测节点树是否含 world.* op(spec §6.7.1)。
    /// ChapterDefinition.ValidateConditionTree 用此时要阻止 world.* 出现在 start/end 条件中。
    /// </summary>
    public bool UsesWorldEnvironment()
    {
        // Empty lists count as unset, but IsNight counts whenever it has a value, even false,
        // since is_night false still compiles to a negated world.is_night check.
        if (ShichenIn is { Count: > 0 } || IsNight.HasValue ||
            WeatherIn is { Count: > 0 })
            return true;
        if (Not?.UsesWorldEnvironment() == true) return true;
        // Not, All and Any are all scanned, so a world field nested under any combinator is found.
        if (All != null)
            foreach (var sub in All)
                if (sub.UsesWorldEnvironment()) return true;
        if (Any != null)
            foreach (var sub in Any)
                if (sub.UsesWorldEnvironment()) return true;
        return false;
    }
}
