using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>
/// v0.3 一元谓词 · 任务状态判断(spec §6.3.3)。
/// 值为 JSON 对象 {id, is, step?}(4.2 引入 step · 向后兼容):
///   is="right"/"wrong"/"active"/"locked"/"succeeded"/"failed"/"any_completed"
///   step · 可选 · 仅 is="succeeded" 生效 · 当前 Controller 有此 step 或更晚的成功状态才算。
/// </summary>
public class QuestStatusPredicate
{
    /// <summary>
    /// Id and Is are passed through unchecked; an unknown Is value is left to the evaluator.
    /// </summary>
    [JsonPropertyName("id")]   public int Id { get; set; }
    [JsonPropertyName("is")]   public string Is { get; set; } = "";
    /// <summary>
    /// Step is carried into the args only when present; it is not evaluated in the predicate layer.
    /// </summary>
    [JsonPropertyName("step")] public int? Step { get; set; }
}
