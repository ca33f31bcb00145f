using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>
/// v0.3 一元谓词 · 任务当前步骤已解锁(spec §6.7.3)。
/// 值为 JSON 对象 {"id": int}。
///
/// 与 <see cref="QuestStatusPredicate"/> <c>is="active"</c> 的区别:
///   - active 仅检查状态字段 = "active"
///   - ready  额外检查 cooldown_until_realm(秘境冷却)
/// </summary>
public class QuestReadyPredicate
{
    /// <summary>
    /// Compiled to quest.ready with the key "id", not "quest_id" as quest.status uses.
    /// </summary>
    [JsonPropertyName("id")] public int Id { get; set; }
}
