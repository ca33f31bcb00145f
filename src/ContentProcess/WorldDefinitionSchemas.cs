/*
 * Maps a world document's payload "op" string to a registered schema that bundles a structural
 * validator, a compile-time validator (which may read other documents from a content store) and a
 * required capability string. Operation resolves the op from either a deserialized or a raw
 * document. RequiredCapability, ValidateStructure and Compile all index the registry with
 * Operation's result. Callers must therefore first confirm Operation is non-null: a null key makes
 * the dictionary lookup throw.
 */
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess;

public static class WorldDefinitionSchemas
{
    /// <summary>
    /// Keyed by op name. For motion_actor_binding and npc_state, the compile step reruns the same
    /// validation as the structure step. Only motion_actor_binding needs the "motion" capability.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, Schema> Registered =
        new Dictionary<string, Schema>
        {
            ["event_pages"] = new(
                doc => { EventPageSet set; _ = EventPageValidation.TryRead(doc, out set!, out var issues); return issues; },
                (doc, store) => { _ = EventPageCompiler.TryCompile(doc, store, out _, out var issues); return Wrap(issues); },
                "page"),

            ["npc_event_binding"] = new(
                doc => { NpcEventBinding binding; return NpcEventDefinitions.ValidateBinding(doc, out binding!); },
                CompileNpcBinding,
                "page"),

            ["scene_event_binding"] = new(
                doc => { SceneEventBinding binding; return SceneEventDefinitions.Validate(doc, out binding!); },
                (doc, store) => { SceneEventBinding b; return SceneEventDefinitions.Compile(doc, store, out b!, out _); },
                "page"),

            ["motion_actor_binding"] = new(
                doc => { MotionActorBinding b; return MotionActorDefinitions.Validate(doc, out b!); },
                (doc, store) => { MotionActorBinding b; return MotionActorDefinitions.Validate(doc, out b!); },
                "motion"),

            ["npc_state"] = new(
                doc => { NpcStateView view; return NpcEventDefinitions.ValidateView(doc, out view!); },
                (doc, store) => { NpcStateView view; return NpcEventDefinitions.ValidateView(doc, out view!); },
                "page"),
        };

    /// <summary>
    /// Returns the op only when kind is "world", payload is an object, op is a string and op is
    /// registered. For example, {"op":"npc_state"} yields "npc_state", while an unregistered op
    /// yields null.
    /// </summary>
    public static string? Operation(ContentDocument doc) =>
        doc.Kind == "world"
        && doc.Payload is { ValueKind: System.Text.Json.JsonValueKind.Object } payload
        && payload.TryGetProperty("op", out var op)
        && op.ValueKind == System.Text.Json.JsonValueKind.String
        && Registered.ContainsKey(op.GetString()!)
            ? op.GetString()
            : null;

    /// <summary>
    /// Applies the same checks to an undeserialized JSON object; a non-string op fails TryGetValue
    /// and gives null.
    /// </summary>
    public static string? Operation(JsonObject raw) =>
        raw["kind"] is JsonValue kind && kind.TryGetValue<string>(out var k) && k == "world"
        && raw["payload"] is JsonObject payload
        && payload["op"] is JsonValue op && op.TryGetValue<string>(out var value) && value is not null
        && Registered.ContainsKey(value)
            ? value
            : null;

    public static string RequiredCapability(ContentDocument doc) => Registered[Operation(doc)!].Capability;

    public static List<ValidationIssue> ValidateStructure(ContentDocument doc) =>
        Registered[Operation(doc)!].Structure(doc);

    public static List<ValidationIssue> Compile(ContentDocument doc, IContentStore store) =>
        Registered[Operation(doc)!].Compile(doc, store);

    /// <summary>
    /// Message strings carry no location, so every wrapped issue is pinned to "/payload".
    /// </summary>
    private static List<ValidationIssue> Wrap(IEnumerable<string> issues) =>
        issues.Select(message => new ValidationIssue { Path = "/payload", Message = message }).ToList();

    /// <summary>NPC绑定的编译期校验：引用的事件页面须能完成编译，
    /// 事件页面的空间坐标frame须与绑定场景一致，各状态视图须通过校验。</summary>
    private static List<ValidationIssue> CompileNpcBinding(ContentDocument doc, IContentStore store)
    {
        // Structural issues end the check early, so the binding is used only once it has
        // validated.
        var issues = NpcEventDefinitions.ValidateBinding(doc, out var binding);
        if (issues.Count > 0) return issues;
        if (!store.TryGet(binding.EventRef, out var eventSource, out _))
        {
            issues.Add(new ValidationIssue { Path = "/payload/event_ref",
                Message = "事件页面定义不存在: " + binding.EventRef });
            return issues;
        }

        ContentDocument eventDoc;
        // The stored event source is re-read as a ContentDocument; a parse failure is reported at
        // event_ref and stops compilation.
        try { eventDoc = System.Text.Json.JsonSerializer.Deserialize<ContentDocument>(eventSource.ToJsonString())!; }
        catch (System.Text.Json.JsonException error)
        {
            issues.Add(new ValidationIssue { Path = "/payload/event_ref", Message = error.Message });
            return issues;
        }

        // When the event page fails to compile, only its issues are returned.
        if (!EventPageCompiler.TryCompile(eventDoc, store, out var compiled, out var eventIssues))
            return Wrap(eventIssues);

        // Pages without a Space are skipped. Any number of mismatched pages adds just one issue.
        if (compiled.Definition.Pages.Any(page => page.Space is { } space
            && space.CoordinateSceneId != binding.SceneId))
            issues.Add(new ValidationIssue { Path = "/payload/event_ref",
                Message = "页面空间坐标frame与NPC绑定场景不符" });

        // Each compiled view is validated separately. Issue paths get the view id prefixed, so id
        // "idle" with "/payload/x" becomes "idle/payload/x". A parse failure skips only that view.
        foreach (var (id, source) in compiled.Views)
        {
            ContentDocument viewDoc;
            try { viewDoc = System.Text.Json.JsonSerializer.Deserialize<ContentDocument>(source.ToJsonString())!; }
            catch (System.Text.Json.JsonException error)
            {
                issues.Add(new ValidationIssue { Path = "/payload/event_ref",
                    Message = id + ": " + error.Message });
                continue;
            }
            issues.AddRange(NpcEventDefinitions.ValidateView(viewDoc, out _)
                .Select(i => new ValidationIssue { Path = id + i.Path, Message = i.Message }));
        }

        return issues;
    }

    private sealed record Schema(
        Func<ContentDocument, List<ValidationIssue>> Structure,
        Func<ContentDocument, IContentStore, List<ValidationIssue>> Compile,
        string Capability = "page");
}
