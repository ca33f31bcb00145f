using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Script;

/// <summary>
/// 攻击规则树扫描结果 · 顶层令牌 (沿端游 action_script/1 JSON schema)
///
/// 嵌套规则树 (非扁嵌套列表 · 本身即递归 ForEach 令牌):
///   ActionScript
///     ├─ root: ActionNode  (根动画节点 · 唯一入口)
///     └─ round_effects: [EffectNode]  (回合附带游离效果池)
///
/// 命名规约：C# record + PascalCase 属性名 + [JsonPropertyName] JSON key
/// </summary>
public sealed record ActionScript
{
    /// <summary>schema 种类 · 默认 "action_script/1"</summary>
    [JsonPropertyName("schema")]
    public string Schema { get; init; } = "action_script/1";

    /// <summary>关联战斗场次标识</summary>
    [JsonPropertyName("battle_id")]
    public required string BattleId { get; init; }

    /// <summary>回合动作序号 · 递增</summary>
    [JsonPropertyName("action_seq")]
    public long ActionSeq { get; init; }

    /// <summary>规则树根节点 · 嵌套树根 (非数组)</summary>
    [JsonPropertyName("root")]
    public required ActionNode Root { get; init; }

    /// <summary>回合附带的游离效果池 (buff/属性/倍率等)</summary>
    [JsonPropertyName("round_effects")]
    public List<EffectNode> RoundEffects { get; init; } = new();
}
