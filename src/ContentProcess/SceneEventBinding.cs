/*
 * Payload model for a world scene_event_binding document, plus two checks. Validate checks the
 * header, deserializes the payload and tests kind, op, positive ids, a finite initial position, a
 * non-negative order, a world event_ref and the absence of extra keys. Compile runs Validate
 * first, then loads and compiles the referenced event pages. It checks that spatial pages come
 * with an initial position, use the bound scene as their coordinate frame, and carry no views.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>world/scene_event_binding文档载体——事件執行名義上属世界，实质绑定至场景身份。</summary>
public sealed class SceneEventBinding
{
    [System.Text.Json.Serialization.JsonPropertyName("op")]
    public string Operation { get; set; } = "";
    /// <summary>
    /// JsonRequired makes deserialization throw when scene_id is absent, and Validate turns that
    /// into a /payload issue.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("scene_id")]
    [System.Text.Json.Serialization.JsonRequired]
    public int SceneId { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("event_id")]
    [System.Text.Json.Serialization.JsonRequired]
    public int EventId { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("event_ref")]
    [System.Text.Json.Serialization.JsonRequired]
    public string EventRef { get; set; } = "";
    [System.Text.Json.Serialization.JsonPropertyName("order")]
    [System.Text.Json.Serialization.JsonRequired]
    public int Order { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("initial_position")]
    public EventWorldPosition? InitialPosition { get; set; }
    /// <summary>
    /// Unknown payload keys collect here and are reported by Validate.
    /// </summary>
    [System.Text.Json.Serialization.JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>scene_event_binding於载入得稳定的（场景、逻辑事件）身份桥接——同原逐幅重建全新旧实体故改造场景身份。</summary>
public static class SceneEventDefinitions
{
    /// <summary>已登记载体段验——缺设场景主导编号段阻外观/身份渗入而被空间位置/坐标替身替换。</summary>
    public static List<ValidationIssue> Validate(ContentDocument doc, out SceneEventBinding? binding)
    {
        // Header issues are kept and payload issues are appended, so all of them are reported
        // together.
        var issues = ContentValidator.ValidateDocumentHeader(doc);
        binding = null;
        if (doc.Payload is not { ValueKind: JsonValueKind.Object })
        {
            issues.Add(new() { Path = "/payload", Message = "场景事件绑定须为对象" });
            return issues;
        }
        // Missing required fields or wrong value types throw JsonException, which returns early
        // with only the exception message and skips the later checks.
        try { binding = doc.Payload.Value.Deserialize<SceneEventBinding>(); }
        catch (JsonException exception) { issues.Add(new() { Path = "/payload", Message = exception.Message }); return issues; }
        // Kind and op must both match; a mismatch in either one produces a single issue.
        if (doc.Kind != "world" || binding!.Operation != "scene_event_binding")
            issues.Add(new() { Path = "/payload/op", Message = "须为world.scene_event_binding" });
        if (binding!.SceneId <= 0 || binding.EventId <= 0)
            issues.Add(new() { Path = "/payload", Message = "场景和事件身份须为正整数" });
        // The position is optional here. When present, x and y must be finite (NaN or infinity
        // fail) and it may carry no extra keys.
        if (binding.InitialPosition is { } initialPosition
            && (!double.IsFinite(initialPosition.X) || !double.IsFinite(initialPosition.Y)
                || initialPosition.Extra is { Count: > 0 }))
            issues.Add(new() { Path = "/payload/initial_position", Message = "初始位置须为有限世界坐标x/y，不含未登记字段" });
        if (binding.Order < 0) issues.Add(new() { Path = "/payload/order", Message = "事件源顺序须为非负整数" });
        // event_ref must be a well-formed content id whose kind is world.
        if (!ContentIds.TryValidate(binding.EventRef, out _) || ContentIds.KindOf(binding.EventRef) != "world")
            issues.Add(new() { Path = "/payload/event_ref", Message = "须引用world事件页面定义" });
        if (binding.Extra is { Count: > 0 })
            issues.Add(new() { Path = "/payload", Message = "场景事件绑定含未登记字段" });
        return issues;
    }

    /// <summary>事件界已强制隔离——作用域操作绑实类型，不靠魔法字符串透世界/场景两域。</summary>
    public static List<ValidationIssue> Compile(ContentDocument doc, IContentStore content,
        out SceneEventBinding? binding, out CompiledEventPages? pages)
    {
        pages = null;
        var issues = Validate(doc, out binding);
        // Compile continues only on a fully valid binding; validation issues are returned
        // unchanged.
        if (issues.Count > 0) return issues;
        if (!content.TryGet(binding!.EventRef, out var rawEvent, out _))
        {
            issues.Add(new() { Path = "/payload/event_ref", Message = "事件页面不存在: " + binding.EventRef });
            return issues;
        }
        ContentDocument eventDocument;
        try { eventDocument = rawEvent!.Deserialize<ContentDocument>()!; }
        catch (JsonException exception) { issues.Add(new() { Path = "/payload/event_ref", Message = exception.Message }); return issues; }
        // On compile failure only the compiler errors are returned, each mapped to the event_ref
        // path; the issue list is still empty at this point.
        if (!EventPageCompiler.TryCompile(eventDocument, content, out pages, out var errors))
            return errors.Select(message => new ValidationIssue { Path = "/payload/event_ref", Message = message }).ToList();
        // An initial position becomes mandatory once any page has a space.
        if (pages!.Definition.Pages.Any(page => page.Space is not null) && binding.InitialPosition is null)
            issues.Add(new() { Path = "/payload/initial_position", Message = "含空间的逻辑事件须显式初始世界坐标" });
        var sceneId = binding.SceneId;
        // Each spatial page's coordinate scene must equal the bound scene id; for example, a
        // binding to scene 5 with a page framed on scene 7 fails.
        if (pages.Definition.Pages.Any(page => page.Space is { } space && space.CoordinateSceneId != sceneId))
            issues.Add(new() { Path = "/payload/event_ref", Message = "页面空间坐标frame与逻辑事件绑定场景不符" });
        // Any compiled view makes the event unfit for this binding.
        if (pages.Views.Count > 0)
            issues.Add(new() { Path = "/payload/event_ref", Message = "逻辑场景绑定不承载外观；含外观的事件须使用NPC事件绑定" });
        return issues;
    }
}
