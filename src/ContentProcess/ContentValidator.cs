/*
 * Checks content documents and flows and returns issues as path and message pairs. Flow checks run
 * in two stages: first the structure of nodes, entries and edges, then capability-specific rule
 * sets, but only when that structure is clean. Document checks route by schema, either to the
 * schema's own validator or to header plus encounter payload checks. Reference checks follow
 * activity payloads into their flows and events through a shared set of activities already
 * visited. Publish checks compare node or operation capabilities against the catalog.
 */
using System.Text;
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// 内容校验总入口：文档头、流程图、载荷引用与发布能力。各 schema 自有的校验器（世界操作、活动调度、
/// 账号投放、敌群池/构成、战斗页、演出移动、等待、控制、触发准入、参数声明）由此按文档类型调用。
/// </summary>
public static class ContentValidator
{
    /// <summary>Every document: a valid dotted id whose kind prefix is the declared kind, and a revision.</summary>
    public static List<ValidationIssue> ValidateDocumentHeader(ContentDocument doc)
    {
        var issues = new List<ValidationIssue>();
        // The kind check runs only once the id itself is valid, so a bad id yields one issue
        // rather than two.
        if (!ContentIds.TryValidate(doc.Id, out var error)) Add(issues, "/id", error);
        else if (ContentIds.KindOf(doc.Id) != doc.Kind) Add(issues, "/kind", $"kind须与id类型前缀一致: {doc.Kind}");
        if (string.IsNullOrWhiteSpace(doc.Revision)) Add(issues, "/revision", "缺修订号");
        return issues;
    }

    /// <summary>
    /// Structure of one flow: header, unique node/entry/edge ids that point at existing nodes,
    /// registered capabilities with declared parameters, then the value, control, trigger, wait
    /// and motion rules. Each rule set gets its own list, since several stop on earlier issues.
    /// </summary>
    public static List<ValidationIssue> ValidateFlow(FlowDefinition flow)
    {
        // Header issue paths are prefixed with /document so they point inside the flow.
        var issues = ValidateDocumentHeader(flow.Document).Select(i => new ValidationIssue { Path = "/document" + i.Path, Message = i.Message }).ToList();
        if (flow.Document.Kind != "flow") Add(issues, "/document/kind", "流程文档kind须为flow");
        var nodeIds = new HashSet<string>(StringComparer.Ordinal);
        foreach (var node in flow.Nodes)
        {
            var path = "/nodes/" + node.Id;
            // A blank or repeated id is reported but the node is still checked, and because paths
            // use the id as written, repeated nodes share a path.
            if (string.IsNullOrWhiteSpace(node.Id) || !nodeIds.Add(node.Id)) Add(issues, path, "节点id为空或重复");
            // An unregistered capability or non-object params ends the checks for that node, since
            // no parameter schema can be applied to it.
            if (!CapabilityCatalog.TryGet(node.CapabilityRef.Id, out _)) { Add(issues, path + "/capability_ref", "未登记能力: " + node.CapabilityRef.Id); continue; }
            if (node.Params is { } p && p.ValueKind != JsonValueKind.Object) { Add(issues, path + "/params", "参数须为对象"); continue; }
            if (!PilotParamSchemas.ByFamily.TryGetValue(node.CapabilityRef.Id, out var schema)) continue;
            // Required parameters are checked first. Then every present field must be declared and
            // must pass its declaration's check, which returns a reason or null.
            foreach (var (name, decl) in schema)
                if (decl.Required && (node.Params is not { } present || !present.TryGetProperty(name, out _)))
                    Add(issues, path + "/params/" + name, "缺必填参数");
            if (node.Params is not { } parameters) continue;
            foreach (var field in parameters.EnumerateObject())
            {
                if (!schema.TryGetValue(field.Name, out var decl)) Add(issues, path + "/params/" + field.Name, "含未登记参数");
                else if (decl.Check(field.Name, field.Value) is { } reason) Add(issues, path + "/params/" + field.Name, reason);
            }
        }
        var entryIds = new HashSet<string>(StringComparer.Ordinal);
        foreach (var entry in flow.Entries)
        {
            if (string.IsNullOrWhiteSpace(entry.Id) || !entryIds.Add(entry.Id)) Add(issues, "/entries/" + entry.Id, "入口id为空或重复");
            // Entry and edge targets match any node id collected above, including nodes that had
            // their own issues.
            if (!nodeIds.Contains(entry.TargetNode)) Add(issues, "/entries/" + entry.Id, "入口目标节点不存在: " + entry.TargetNode);
        }
        var edgeIds = new HashSet<string>(StringComparer.Ordinal);
        foreach (var edge in flow.Edges)
        {
            if (string.IsNullOrWhiteSpace(edge.Id) || !edgeIds.Add(edge.Id)) Add(issues, "/edges/" + edge.Id, "边id为空或重复");
            // An edge needs both ends on existing nodes and a named source port. The target port
            // is not checked here.
            if (!nodeIds.Contains(edge.From.NodeId) || !nodeIds.Contains(edge.To.NodeId) || string.IsNullOrWhiteSpace(edge.From.Port))
                Add(issues, "/edges/" + edge.Id, "边须连接已有节点的具名端口");
        }
        // The rule sets below read parameters with GetProperty, so they run only on a sound graph.
        if (issues.Count > 0) return issues;

        var values = new List<ValidationIssue>();
        FlowValues.ValidateFlow(flow, values);
        issues.AddRange(values);
        var controls = new List<ValidationIssue>();
        foreach (var node in flow.Nodes.Where(node => node.CapabilityRef.Id == "control"))
            FlowControls.ValidateParameters(node.Params!.Value, "/nodes/" + node.Id + "/params", controls);
        if (controls.Count == 0) FlowControls.ValidateFlow(flow, controls);
        issues.AddRange(controls);
        // Trigger admission writes straight into the shared list, so it runs even when value or
        // control checks failed.
        FlowTriggerAdmission.Validate(flow, issues);
        var waits = new List<ValidationIssue>();
        foreach (var node in flow.Nodes.Where(node => node.CapabilityRef.Id == "wait"))
            FlowWaits.ValidateDefinition(node.Params ?? JsonSerializer.SerializeToElement(new { }), "/nodes/" + node.Id + "/params", waits);
        // Wait references are checked only when every wait definition passed.
        if (waits.Count == 0) FlowWaits.ValidateReferences(flow, waits);
        issues.AddRange(waits);
        foreach (var node in flow.Nodes)
        {
            var path = "/nodes/" + node.Id + "/params";
            if (node.Params is not { } parameters) continue;
            if (node.CapabilityRef.Id == "motion") EventMotionValidation.ValidateNode(parameters, path, issues);
            // Reward-draw checks apply only to panel nodes whose panel_capability_ref is
            // "reward_draw".
            if (node.CapabilityRef.Id == "panel" && parameters.TryGetProperty("panel_capability_ref", out var panel) && panel.GetString() == "reward_draw")
                ContentRewardDraw.Validate(parameters, path, issues);
            // "say" and "choice" nodes share the emoji timing and character text checks, and the
            // character text check also receives the whole flow.
            if (node.CapabilityRef.Id is "say" or "choice")
            {
                ValidateEmojiTiming(parameters, path, issues);
                CharacterTextParameters.Validate(parameters, path, issues, flow);
            }
        }
        return issues;
    }

    /// <summary>Every content id a node parameter declares as a ref must exist in the catalog.</summary>
    public static List<ValidationIssue> ValidateFlowReferences(FlowDefinition flow, ISet<string> contentIds)
    {
        var issues = new List<ValidationIssue>();
        foreach (var node in flow.Nodes)
        {
            // Nodes without object params or without a parameter schema declare no refs. Only
            // string-valued fields of type "ref" are looked up, by exact membership in contentIds.
            if (node.Params is not { ValueKind: JsonValueKind.Object } parameters ||
                !PilotParamSchemas.ByFamily.TryGetValue(node.CapabilityRef.Id, out var schema)) continue;
            foreach (var field in parameters.EnumerateObject())
                if (schema.TryGetValue(field.Name, out var decl) && decl.Type == "ref" &&
                    field.Value.ValueKind == JsonValueKind.String && !contentIds.Contains(field.Value.GetString()!))
                    Add(issues, "/nodes/" + node.Id + "/params/" + field.Name, "引用不存在: " + field.Value.GetString());
        }
        return issues;
    }

    /// <summary>
    /// Structure of a document that is not a world operation, schedule or encounter pool: owned
    /// spawn templates, reward tables and fixed encounter groups with their battle sections.
    /// </summary>
    public static List<ValidationIssue> ValidateDocument(ContentDocument doc)
    {
        // Owned spawn definitions and reward documents go to their own validators, which replace
        // the header check here.
        if (OwnedSpawnDefinitions.IsDefinition(doc)) return OwnedSpawnDefinitions.Validate(doc);
        if (doc.Kind == "reward") return RewardValues.Validate(doc);
        var issues = ValidateDocumentHeader(doc);
        // Only encounter documents with an object payload get payload checks. Other kinds, and
        // encounters with no payload, stop after the header.
        if (doc.Kind != "encounter" || doc.Payload is not { ValueKind: JsonValueKind.Object } payload) return issues;
        issues.AddRange(BattleEventValidation.ValidateEnemySlots(payload));
        issues.AddRange(ContentEncounterRoster.Validate(payload));
        issues.AddRange(ContentEnemyActions.Validate(payload));
        issues.AddRange(ContentBattleRewardDefinition.Validate(payload));
        if (payload.TryGetProperty("battle_event_pages", out var pages))
        {
            // Event pages that fail to deserialize become one issue under their path instead of an
            // exception.
            try { issues.AddRange(BattleEventValidation.Validate(pages.Deserialize<List<BattleEventPage>>()!)); }
            catch (JsonException exception) { Add(issues, "/payload/battle_event_pages", exception.Message); }
        }
        return issues;
    }

    /// <summary>
    /// Structure plus the references a document's payload makes into the store. An activity
    /// already in <paramref name="checkedActivities"/> is skipped, so activities whose flows
    /// place them again end.
    /// </summary>
    public static List<ValidationIssue> ValidatePayloadReferences(ContentDocument doc, IContentStore store,
        HashSet<string>? checkedActivities = null)
    {
        // World operations are compiled against the store, and the compile issues are the result.
        if (WorldDefinitionSchemas.Operation(doc) is not null) return WorldDefinitionSchemas.Compile(doc, store);
        if (ActivitySchedules.IsDefinition(doc))
        {
            var issues = ActivitySchedules.Validate(doc, out _);
            // Schedule references are checked only when the schedule itself is valid.
            if (issues.Count == 0) issues.AddRange(ActivitySchedules.ValidateReferences(doc, store));
            return issues;
        }
        if (ContentEncounterPools.IsPool(doc)) return ContentEncounterPools.ValidateReferences(doc, store);
        // Documents of no recognized schema reference nothing here and return no issues.
        if (!OwnedSpawnDefinitions.IsDefinition(doc)) return [];
        // A supplied set doubles as the visited set. Example: activity A's flow places A again, so
        // the nested check finds A already in the set and returns no issues. Without a supplied
        // set, a new one starts with this activity and is passed on to nested checks.
        if (checkedActivities is not null && !checkedActivities.Add(doc.Id)) return [];
        checkedActivities ??= new HashSet<string>(StringComparer.Ordinal) { doc.Id };
        var result = OwnedSpawnDefinitions.Validate(doc);
        // References are followed only once the activity's own structure is valid.
        if (result.Count > 0) return result;
        var payload = doc.Payload!.Value;
        var flowIds = new List<string>();
        if (payload.TryGetProperty("flow_id", out var flowId)) flowIds.Add(flowId.GetString()!);
        // Flow ids come from the payload's own flow_id and from each npc_pool prototype that has a
        // string flow_id.
        if (payload.TryGetProperty("npc_pool", out var pool) && pool.ValueKind == JsonValueKind.Array)
            foreach (var prototype in pool.EnumerateArray())
            {
                if (prototype.TryGetProperty("flow_id", out var prototypeFlow) && prototypeFlow.ValueKind == JsonValueKind.String)
                    flowIds.Add(prototypeFlow.GetString()!);
                if (!prototype.TryGetProperty("event_ref", out var eventRef) || eventRef.ValueKind != JsonValueKind.String) continue;
                // A missing event is reported under npc_pool. An existing one is read as a
                // ContentDocument and checked with the same visited set.
                if (!store.TryGet(eventRef.GetString()!, out var eventDoc, out _)) { Add(result, "/payload/npc_pool", "交互事件不存在: " + eventRef.GetString()); continue; }
                result.AddRange(OwnedSpawnDefinitions.ValidateEvent(JsonSerializer.Deserialize<ContentDocument>(eventDoc!.ToJsonString())!, store, checkedActivities));
            }
        // Empty ids are dropped and repeats are merged, so the payload flow_id and two prototypes
        // naming the same flow lead to one load and one compile.
        foreach (var id in flowIds.Where(id => id.Length > 0).Distinct(StringComparer.Ordinal))
        {
            if (!store.TryGet(id, out var raw, out _)) { Add(result, "/payload/flow_id", "流程不存在: " + id); continue; }
            var flow = JsonSerializer.Deserialize<FlowDefinition>(raw!.ToJsonString())!;
            // Compile messages are attached to /payload/flow_id, whichever source named the flow.
            if (!FlowProgramCompiler.TryCompile(flow, store, out _, out var compileIssues, null, checkedActivities))
                result.AddRange(compileIssues.Select(message => new ValidationIssue { Path = "/payload/flow_id", Message = message }));
        }
        return result;
    }

    /// <summary>Only verified capabilities may be published.</summary>
    public static List<ValidationIssue> ValidatePublishable(FlowDefinition flow) =>
        RequiredCapabilities(flow).Where(pair => !CapabilityCatalog.IsPublishable(pair.Capability.Id))
            .Select(pair => new ValidationIssue { Path = "/nodes/" + pair.Source, Message = "能力未发布: " + pair.Capability.Id }).ToList();

    /// <summary>
    /// World operation documents are checked the same way, with issues placed at /payload/op.
    /// </summary>
    public static List<ValidationIssue> ValidatePublishable(ContentDocument doc) =>
        RequiredCapabilities(doc).Where(pair => !CapabilityCatalog.IsPublishable(pair.Capability.Id))
            .Select(pair => new ValidationIssue { Path = "/payload/op", Message = "能力未发布: " + pair.Capability.Id }).ToList();

    /// <summary>Each node with the capability version it was written against.</summary>
    public static IEnumerable<(string Source, CapabilityRef Capability)> RequiredCapabilities(FlowDefinition flow) =>
        flow.Nodes.Select(node => (node.Id, node.CapabilityRef));

    /// <summary>A world operation requires the capability its schema names, at the catalog's version.</summary>
    public static IEnumerable<(string Source, CapabilityRef Capability)> RequiredCapabilities(ContentDocument doc)
    {
        // Documents that are not world operations require no capability.
        if (WorldDefinitionSchemas.Operation(doc) is not { } operation) yield break;
        var id = WorldDefinitionSchemas.RequiredCapability(doc);
        // The version is the catalog's current one, or blank when the capability is not
        // registered.
        yield return (operation, new CapabilityRef { Id = id, Version = CapabilityCatalog.TryGet(id, out var def) ? def.SemanticVersion : "" });
    }

    /// <summary>Null when this deployment serves the capability at the required version.</summary>
    public static string? CapabilityDeploymentIssue(CapabilityRef capability)
    {
        // Checks run in order: registration, exact version match, then publishability, and the
        // first failure gives the message. Versions compare as exact strings, so a required 1.2.0
        // against a deployed 1.3.0 is a mismatch.
        if (!CapabilityCatalog.TryGet(capability.Id, out var def)) return "能力未登记: " + capability.Id;
        if (def.SemanticVersion != capability.Version) return $"能力版本不符: {capability.Id} 需要={capability.Version} 部署={def.SemanticVersion}";
        return CapabilityCatalog.IsPublishable(capability.Id) ? null : "能力未发布: " + capability.Id;
    }

    /// <summary>The same key twice in one JSON object, which a deserializer would silently collapse.</summary>
    public static List<string> DetectDuplicateKeys(string raw)
    {
        var found = new List<string>();
        // Comments are skipped, and malformed JSON makes Read throw a JsonException that is not
        // caught here.
        var reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(raw), new JsonReaderOptions { CommentHandling = JsonCommentHandling.Skip });
        // Each open container gets one scope: objects hold the keys seen so far and arrays hold
        // null, since arrays have no keys. The names stack records the property that opened each
        // container, for building paths.
        var scopes = new Stack<HashSet<string>?>();
        var names = new Stack<string>();
        // Holds the last property name until the next token. Any token other than a property name
        // clears it, so the root and array items open unnamed.
        string pending = "";
        while (reader.Read())
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.StartObject:
                    names.Push(pending); scopes.Push(new HashSet<string>(StringComparer.Ordinal)); break;
                case JsonTokenType.StartArray:
                    names.Push(pending); scopes.Push(null); break;
                case JsonTokenType.EndObject or JsonTokenType.EndArray:
                    scopes.Pop(); names.Pop(); break;
                case JsonTokenType.PropertyName:
                    pending = reader.GetString()!;
                    if (scopes.Peek() is { } keys && !keys.Add(pending))
                        found.Add($"重复键: {string.Concat(names.Reverse().Skip(1).Select(n => "/" + n))}/{pending}");
                    // Skips the reset below, so the name is still pending when its value opens a
                    // container.
                    continue;
            }
            pending = "";
        }
        return found;
    }

    /// <summary>Emoji frame interval and time base travel together as positive integers.</summary>
    public static void ValidateEmojiTiming(JsonElement payload, string path, List<ValidationIssue> issues)
    {
        if (payload.ValueKind != JsonValueKind.Object) return;
        var hasCount = payload.TryGetProperty("emoji_frame_count", out var count);
        var hasRate = payload.TryGetProperty("emoji_frame_rate", out var rate);
        if (!hasCount && !hasRate) return;
        // One field alone, or either field not a positive int32, gives one issue on
        // emoji_frame_count. Example: a count of 12 with no rate fails, and a count of 12 with a
        // rate of 0 also fails.
        if (!hasCount || !hasRate || !count.TryGetInt32(out var frames) || frames <= 0 || !rate.TryGetInt32(out var fps) || fps <= 0)
            Add(issues, path + "/emoji_frame_count", "表情帧间隔与源时基须一并声明为正整数");
    }

    private static void Add(List<ValidationIssue> issues, string path, string message) =>
        issues.Add(new ValidationIssue { Path = path, Message = message });
}
