/*
 * Defines the JSON shape of a narrative script table (script, scenes, choices) and compiles it
 * into a FlowDefinition. ValidateTable gathers every problem as a string instead of throwing.
 * Compile runs it first and throws if any error exists, so compilation only proceeds on tables
 * with unique non-blank scene ids and resolvable links. Each scene becomes exactly one node: a
 * "finish" node, a "choice" node with one edge per option, or a "say" node with one "completed"
 * edge. Say scenes with no next_scene_id all point at a shared "__auto_finish__" node, which is
 * appended once at the end.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// A blank EntrySceneId means the first row of Scenes is the entry, in both ValidateTable and
/// Compile; a blank TriggerRef is replaced with "trigger.manual" at compile time.
/// </summary>
public sealed class NarrativeScriptTable
{
    [JsonPropertyName("script_id")]
    public string ScriptId { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("entry_scene_id")]
    public string EntrySceneId { get; set; } = string.Empty;

    [JsonPropertyName("trigger_ref")]
    public string TriggerRef { get; set; } = "trigger.manual";

    [JsonPropertyName("scenes")]
    public List<NarrativeSceneRow> Scenes { get; set; } = new();
}

/// <summary>
/// Kind is compared lowercased, and only "finish" and "choice" are special; any other value
/// compiles as a say scene. SetFlag becomes the finish result on finish scenes and the "flag"
/// parameter on say scenes, and choice scenes do not use it.
/// </summary>
public sealed class NarrativeSceneRow
{
    [JsonPropertyName("scene_id")]
    public string SceneId { get; set; } = string.Empty;

    [JsonPropertyName("kind")]
    public string Kind { get; set; } = "dialogue";

    [JsonPropertyName("speaker")]
    public string Speaker { get; set; } = string.Empty;

    [JsonPropertyName("text")]
    public string Text { get; set; } = string.Empty;

    [JsonPropertyName("next_scene_id")]
    public string? NextSceneId { get; set; }

    [JsonPropertyName("choices")]
    public List<NarrativeChoiceRow> Choices { get; set; } = new();

    [JsonPropertyName("set_flag")]
    public string? SetFlag { get; set; }
}

/// <summary>
/// OptionId is used three times: as the output port name, as the option's id and value, and as the
/// suffix of the edge id.
/// </summary>
public sealed class NarrativeChoiceRow
{
    [JsonPropertyName("option_id")]
    public string OptionId { get; set; } = string.Empty;

    [JsonPropertyName("label")]
    public string Label { get; set; } = string.Empty;

    [JsonPropertyName("target_scene_id")]
    public string TargetSceneId { get; set; } = string.Empty;
}

/// <summary>
/// 【迁移表面·仅存量兼容】叙事简表 → FlowDefinition 编译器。
/// 仅用于 Stage3/5 已落地的 7 份种子侠情图册 + 1 份 Stage5 静默报告存量 JSON
/// （继续参与 BundledAssetSchemaValidatorTests + 图册/Stage5 测试）的兼容编译；
/// 该种子目录本身**不是**已落地的 Stage3/5 资产绑定清单 key（真正落地的 Stage3/5 绑定清单见 ANIMATION_BIND_MANIFEST）。
/// **NEW-task-wave 与今后所有新任务/新剧本一律直接编写标准 FlowDefinition JSON，绝不走此编译器**
/// （见 NARRATIVE_AUTHORING_CONVERGENCE_PROTOCOL.md D.3）。
/// </summary>
[Obsolete("仅限 Stage3/5 存量 7 份种子目录兼容编译；新任务与新剧本一律直接编写标准 FlowDefinition JSON")]
public static class NarrativeScriptCompiler
{
    /// <summary>
    /// 校验叙事简表——所有错误都返回结果而不抛异常，便于测试/治理/Web Host 统一识别。
    /// </summary>
    public static IReadOnlyList<string> ValidateTable(NarrativeScriptTable? table)
    {
        // Errors accumulate, so one call reports every problem found rather than stopping at the
        // first.
        var errors = new List<string>();
        if (table == null)
        {
            errors.Add("NarrativeScriptTable 不能为空");
            return errors;
        }

        if (string.IsNullOrWhiteSpace(table.ScriptId))
            errors.Add("script_id 不能为空");
        // The method returns early here because the entry fallback below reads Scenes[0], which
        // would fail on an empty list.
        if (table.Scenes == null || table.Scenes.Count == 0)
        {
            errors.Add($"叙事表 [{table.ScriptId}] 至少需要 1 个 scene");
            return errors;
        }

        // Ids are compared case-insensitively, so "Intro" and "intro" count as duplicates, and
        // links resolve regardless of case.
        var nodeIds = new Dictionary<string, NarrativeSceneRow>(StringComparer.OrdinalIgnoreCase);
        foreach (var scene in table.Scenes)
        {
            // Blank ids are reported but never registered, so any link to them also fails the
            // lookups below.
            if (string.IsNullOrWhiteSpace(scene.SceneId))
                errors.Add($"叙事表 [{table.ScriptId}] 存在空 scene_id");
            else if (!nodeIds.TryAdd(scene.SceneId, scene))
                errors.Add($"叙事表 [{table.ScriptId}] 存在重复 scene_id: {scene.SceneId}");
        }

        var entry = string.IsNullOrWhiteSpace(table.EntrySceneId) ? table.Scenes[0].SceneId : table.EntrySceneId;
        if (!nodeIds.ContainsKey(entry))
            errors.Add($"入口幕 [{entry}] 在 scenes 中不存在");

        foreach (var scene in table.Scenes)
        {
            // A blank next_scene_id is allowed here because Compile routes it to the auto-finish
            // node.
            if (!string.IsNullOrWhiteSpace(scene.NextSceneId) && !nodeIds.ContainsKey(scene.NextSceneId!))
                errors.Add($"幕 [{scene.SceneId}] 的 next_scene_id [{scene.NextSceneId}] 不存在");
            if (scene.Choices != null)
            {
                foreach (var choice in scene.Choices)
                {
                    // Unlike next_scene_id, a blank choice target counts as an error.
                    if (string.IsNullOrWhiteSpace(choice.TargetSceneId) || !nodeIds.ContainsKey(choice.TargetSceneId))
                        errors.Add($"幕 [{scene.SceneId}] 的分支选项 [{choice.OptionId}] 指向不存在的目标幕 [{choice.TargetSceneId}]");
                }
            }
        }

        return errors;
    }

    /// <summary>
    /// 将叙事简表编译为标准 FlowDefinition。
    /// 校验失败抛 InvalidOperationException（禁止悬空/死链产出）。
    /// </summary>
    public static Lordemex.SharedLogic.ContentProcess.FlowDefinition Compile(NarrativeScriptTable table)
    {
        // Validation must pass first; the node and edge building below assumes every link target
        // exists and every scene id is unique.
        var validation = ValidateTable(table);
        if (validation.Count > 0)
            throw new InvalidOperationException($"叙事简表编译失败: {string.Join("; ", validation)}");

        // The entry is resolved the same way as in ValidateTable, so an entry that passed
        // validation is the same one compiled here.
        var entry = string.IsNullOrWhiteSpace(table.EntrySceneId) ? table.Scenes[0].SceneId : table.EntrySceneId;

        var flow = new Lordemex.SharedLogic.ContentProcess.FlowDefinition
        {
            Document = new Lordemex.SharedLogic.ContentProcess.ContentDocument
            {
                Id = table.ScriptId,
                Kind = "flow",
                SchemaVersion = "1.0",
                Revision = "r1",
                ScopeKind = "character"
            },
            Admission = "manual",
            Entries = new List<Lordemex.SharedLogic.ContentProcess.FlowEntry>
            {
                new() { Id = "entry", TriggerRef = string.IsNullOrWhiteSpace(table.TriggerRef) ? "trigger.manual" : table.TriggerRef, TargetNode = entry }
            },
            Nodes = new List<Lordemex.SharedLogic.ContentProcess.FlowNode>(),
            Edges = new List<Lordemex.SharedLogic.ContentProcess.FlowEdge>()
        };

        // This flag records whether any say scene lacked a successor, so that the synthetic finish
        // node is only added when something points to it.
        var usedAutoFinish = false;

        foreach (var scene in table.Scenes)
        {
            // A null Kind falls back to "dialogue", which compiles as a say node.
            var kind = (scene.Kind ?? "dialogue").ToLowerInvariant();
            // Finish scenes get no outgoing edge, and any next_scene_id or choices on them are
            // dropped. Their set_flag becomes the run result; a null one finishes as "completed".
            if (kind == "finish")
            {
                flow.Nodes.Add(new Lordemex.SharedLogic.ContentProcess.FlowNode
                {
                    Id = scene.SceneId,
                    CapabilityRef = new Lordemex.SharedLogic.ContentProcess.CapabilityRef { Id = "finish" },
                    Params = System.Text.Json.JsonSerializer.SerializeToElement(new Dictionary<string, string?> { ["result"] = scene.SetFlag })
                });
                // Continuing here means finish scenes get no outgoing edge, even if they carry
                // next_scene_id or choices.
                continue;
            }

            // A scene with any choices becomes a choice node even when its kind is "dialogue", and
            // its next_scene_id is then ignored.
            if (kind == "choice" || (scene.Choices != null && scene.Choices.Count > 0))
            {
                flow.Nodes.Add(new Lordemex.SharedLogic.ContentProcess.FlowNode
                {
                    Id = scene.SceneId,
                    CapabilityRef = new Lordemex.SharedLogic.ContentProcess.CapabilityRef { Id = "choice" },
                    Params = System.Text.Json.JsonSerializer.SerializeToElement(new
                    {
                        speaker = scene.Speaker,
                        text = scene.Text,
                        options = scene.Choices.Select(c => new { id = c.OptionId, label = c.Label, value = c.OptionId }).ToArray()
                    })
                });
                // Each option gets its own edge; for example, scene "s1" with option "a" yields
                // the edge "s1__a" from port "a" to the target's "in" port.
                foreach (var choice in scene.Choices)
                {
                    flow.Edges.Add(new Lordemex.SharedLogic.ContentProcess.FlowEdge
                    {
                        Id = $"{scene.SceneId}__{choice.OptionId}",
                        From = new Lordemex.SharedLogic.ContentProcess.PortEnd { NodeId = scene.SceneId, Port = choice.OptionId },
                        To = new Lordemex.SharedLogic.ContentProcess.PortEnd { NodeId = choice.TargetSceneId, Port = "in" }
                    });
                }
                continue;
            }

            // 非分支幕按 say 编译：每幕唯一一个 completed 出边，同时保证“除 finish 外都有后继”。
            flow.Nodes.Add(new Lordemex.SharedLogic.ContentProcess.FlowNode
            {
                Id = scene.SceneId,
                CapabilityRef = new Lordemex.SharedLogic.ContentProcess.CapabilityRef { Id = "say" },
                Params = System.Text.Json.JsonSerializer.SerializeToElement(new
                {
                    speaker = scene.Speaker,
                    text = scene.Text,
                    channel = "click",
                    flag = scene.SetFlag
                })
            });
            // For example, a scene "s2" with no next_scene_id gets the edge "s2__next" into
            // "__auto_finish__".
            var nextScene = !string.IsNullOrWhiteSpace(scene.NextSceneId) ? scene.NextSceneId! : "__auto_finish__";
            if (nextScene == "__auto_finish__")
                usedAutoFinish = true;
            // The port is always "completed", so the ternary in the edge id always produces the
            // "__next" suffix.
            var completedPort = "completed";
            flow.Edges.Add(new Lordemex.SharedLogic.ContentProcess.FlowEdge
            {
                Id = $"{scene.SceneId}__{(completedPort == "completed" ? "next" : completedPort)}",
                From = new Lordemex.SharedLogic.ContentProcess.PortEnd { NodeId = scene.SceneId, Port = completedPort },
                To = new Lordemex.SharedLogic.ContentProcess.PortEnd { NodeId = nextScene, Port = "in" }
            });
        }

        // 仅当确实有幕需要自动收口时，才补一个单一的终末 finish 节点。
        if (usedAutoFinish && !flow.Nodes.Any(n => n.Id == "__auto_finish__"))
        {
            // The Any check means that if a scene is itself named "__auto_finish__", no extra node
            // is added and the auto edges lead into that scene instead.
            flow.Nodes.Add(new Lordemex.SharedLogic.ContentProcess.FlowNode
            {
                Id = "__auto_finish__",
                CapabilityRef = new Lordemex.SharedLogic.ContentProcess.CapabilityRef { Id = "finish" },
                Params = System.Text.Json.JsonSerializer.SerializeToElement(new { result = "completed" })
            });
        }

        return flow;
    }
}
