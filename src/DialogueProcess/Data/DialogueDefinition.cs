using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Conditions;

namespace Lordemex.SharedLogic.DialogueProcess.Data;

/// <summary>
/// DialogueDefinition = 单个 NPC 的对话数据(data/json/dialogues/*.json)。
/// 节点按 condition 过滤 → 取首个节点播放 text_key;玩家选项 → 跑 action + 切下一节点/关框。
/// schema_version 现代码不校验。
/// 选项 action 列表可含多条,按序执行。
/// </summary>
public class DialogueDefinition
{
    /// <summary>JSON schema 版本（当前代码不校验）。</summary>
    [JsonPropertyName("schema_version")] public string SchemaVersion { get; set; } = "1.0";
    /// <summary>NPC 标识（目录按此 key 索引）。</summary>
    [JsonPropertyName("npc_key")] public string NpcKey { get; set; } = string.Empty;
    /// <summary>NPC 所在场景 ID · 0=未指定/通用。</summary>
    [JsonPropertyName("scene_id")] public int SceneId { get; set; }
    /// <summary>NPC 身份 ID · 0=未指定/通用。</summary>
    [JsonPropertyName("npc_id")] public int NpcId { get; set; }
    /// <summary>Model 表现标识。</summary>
    [JsonPropertyName("model")] public string? Model { get; set; }
    /// <summary>对话框标题文案 key（走 LocalizationService）。</summary>
    [JsonPropertyName("name_key")] public string? NameKey { get; set; }
    /// <summary>条件分支节点（按 condition 过滤后选首个输出）。</summary>
    [JsonPropertyName("nodes")] public List<DialogueNode> Nodes { get; set; } = new();
}

public class DialogueNode
{
    [JsonPropertyName("id")] public string Id { get; set; } = string.Empty;
    /// <summary>本节点输出文案 key（走 LocalizationService；text_keys 为空时使用）。</summary>
    [JsonPropertyName("text_key")] public string TextKey { get; set; } = string.Empty;
    /// <summary>本节点输出文案 key 数组（非空时 PickTextKey 随机取一个）。缺失=仅用 text_key。</summary>
    [JsonPropertyName("text_keys")] public List<string>? TextKeys { get; set; }
    /// <summary>本节点进入条件（可选 · null 恒真）。</summary>
    [JsonPropertyName("condition")] public ConditionNode? Condition { get; set; }
    /// <summary>玩家可选项。</summary>
    [JsonPropertyName("options")] public List<DialogueOption>? Options { get; set; }

    /// <summary>
    /// 取该节点要展示的一条文案 key：text_keys 非空 → 随机取一个；否则回落单 text_key。
    /// </summary>
    /// <param name="rng">随机源（null=Random.Shared，可注入以测定性）。</param>
    public string PickTextKey(Random? rng = null)
    {
        // An empty text_keys list counts as absent and falls back to text_key.
        if (TextKeys != null && TextKeys.Count > 0)
            return TextKeys[(rng ?? Random.Shared).Next(TextKeys.Count)];
        return TextKey;
    }
}

public class DialogueOption
{
    [JsonPropertyName("id")] public string Id { get; set; } = string.Empty;
    /// <summary>选项文案 key（走 LocalizationService）。</summary>
    [JsonPropertyName("text_key")] public string TextKey { get; set; } = string.Empty;
    /// <summary>选项可见条件（可选 · null 恒真）。服务端再校一次防客户端伪造 option 绕过 gating。</summary>
    [JsonPropertyName("condition")] public ConditionNode? Condition { get; set; }
    /// <summary>选项高亮提示（客户端渲染用）。</summary>
    [JsonPropertyName("highlight")] public bool Highlight { get; set; }
    /// <summary>选项选定后执行的动作（多条按序）。</summary>
    [JsonPropertyName("actions")] public List<DialogueActionRef>? Actions { get; set; }
    /// <summary>选项选定后跳转的下一节点（null=关框）。</summary>
    [JsonPropertyName("goto")] public string? Goto { get; set; }
}

public class DialogueActionRef
{
    [JsonPropertyName("action")] public string Action { get; set; } = string.Empty;
    /// <summary>
    /// Values come out of System.Text.Json as JsonElement, which is why ActionArgs handles that
    /// type.
    /// </summary>
    [JsonPropertyName("args")] public Dictionary<string, object>? Args { get; set; }
}
