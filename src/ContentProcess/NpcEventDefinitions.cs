/*
 * Validates world-kind content documents that either bind an NPC to an event page or describe an
 * NPC's displayed state. Each validator starts from the document header issues and deserializes
 * the JSON payload into a typed record. It then adds every rule break as a path-tagged
 * ValidationIssue instead of throwing. It returns early only when the payload is not an object or
 * fails to deserialize, so otherwise one call reports all problems. The out record is non-null
 * whenever deserialization succeeded, even if issues were found, so callers must check the list
 * rather than the record.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;
/// <summary>
/// Optional members are skipped on serialization when null or default, so a zero EffectUid or zero
/// fx offsets are written the same as absent ones.
/// </summary>
public sealed record ContentHeadEffect
{
    [JsonPropertyName("effect_key")]
    public string EffectKey { get; set; } = "";
    [JsonPropertyName("frame_rate")]
    public int FrameRate { get; set; }
    [JsonPropertyName("offset_y")]
    public int OffsetY { get; set; }
    [JsonPropertyName("effect_pack"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? EffectPack { get; set; }
    [JsonPropertyName("effect_uid"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public uint EffectUid { get; set; }
    [JsonPropertyName("fx_offset_x"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int FxOffsetX { get; set; }
    [JsonPropertyName("fx_offset_y"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int FxOffsetY { get; set; }
}

public static class NpcEventDefinitions
{
    /// <summary>
    /// Returns the accumulated issues; binding stays null only when the payload is not an object or
    /// is not valid JSON for the record.
    /// </summary>
    public static List<ValidationIssue> ValidateBinding(ContentDocument doc, out NpcEventBinding? binding)
    {
        var issues = ContentValidator.ValidateDocumentHeader(doc); binding = null;
        if (doc.Payload is not { ValueKind:JsonValueKind.Object })
        { issues.Add(new ValidationIssue{ Path="/payload", Message="NPC绑定须为对象" }); return issues; }
        // Only JsonException is caught here, unlike ValidateView, which also catches
        // InvalidOperationException.
        try { binding = JsonSerializer.Deserialize<NpcEventBinding>(doc.Payload.Value.GetRawText()); }
        catch (JsonException ex) { issues.Add(new ValidationIssue{ Path="/payload", Message=ex.Message }); return issues; }
        // The kind and the op must both match, and either mismatch yields the same single issue.
        if (doc.Kind != "world" || binding!.Operation != "npc_event_binding") issues.Add(new ValidationIssue{ Path="/payload/op", Message="只支持world.npc_event_binding" });
        if (binding!.SceneId <= 0 || binding.NpcId <= 0) issues.Add(new ValidationIssue{ Path="/payload", Message="场景与NPC身份须为正整数" });
        if (!ContentIds.TryValidate(binding.EventRef, out _) || ContentIds.KindOf(binding.EventRef) != "world") issues.Add(new ValidationIssue{ Path="/payload/event_ref", Message="须引用world事件页面定义" });
        if (binding.Order < 0) issues.Add(new ValidationIssue{ Path="/payload/order", Message="须显式非负源顺序" });
        if (binding.InteractionDistanceWorld <= 0) issues.Add(new ValidationIssue{ Path="/payload/interaction_distance_world", Message="须显式正数交互距离" });
        // The negated pattern also rejects null, so an omitted metric is an error rather than a
        // default.
        if (binding.DistanceMetric is not ("euclidean" or "manhattan")) issues.Add(new ValidationIssue{ Path="/payload/distance_metric", Message="须显式euclidean或manhattan（当前项目/画迹源距离语义）" });
        // Only an empty string is rejected here: an omitted key (null) passes and so does
        // whitespace.
        if (binding.ExpectedModel is "") issues.Add(new ValidationIssue{ Path="/payload/expected_model", Message="模型断言须为非空模型键" });
        if (binding.Extra is { Count:>0 }) issues.Add(new ValidationIssue{ Path="/payload", Message="NPC绑定含未登记字段" });
        return issues;
    }
    public static List<ValidationIssue> ValidateView(ContentDocument doc, out NpcStateView? view)
    {
        var issues = ContentValidator.ValidateDocumentHeader(doc); view = null;
        if (doc.Payload is not { ValueKind:JsonValueKind.Object })
        {
            issues.Add(new ValidationIssue{ Path = "/payload", Message = "NPC视图须为对象" });
            return issues;
        }
        try { view = JsonSerializer.Deserialize<NpcStateView>(doc.Payload.Value.GetRawText()); }
        catch (Exception ex) when (ex is JsonException or InvalidOperationException)
        { issues.Add(new ValidationIssue{ Path="/payload", Message=ex.Message }); return issues; }
        if (doc.Kind != "world" || view!.Operation != "npc_state")
            issues.Add(new ValidationIssue { Path="/payload/op", Message="只支持已有NPC的npc_state视图" });
        if (view!.Name is null || view.Title is null)
            issues.Add(new ValidationIssue { Path="/payload", Message="名称/称谓须显式字符串" });
        // Exactly one orientation source must be set, e.g. Direction=3 together with
        // HeadingRandom=true sums to 2 and is rejected, and none set sums to 0.
        if ((view.Direction.HasValue ? 1 : 0) + (view.Heading.HasValue ? 1 : 0) + (view.HeadingRandom ? 1 : 0) != 1)
            issues.Add(new ValidationIssue { Path="/payload", Message="图像方向、固定源朝向和随机源朝向须三选一" });
        // Keypad digits around the centre, so 5 and 0 are rejected.
        if (view.Heading is { } heading and not (1 or 2 or 3 or 4 or 6 or 7 or 8 or 9))
            issues.Add(new ValidationIssue { Path = "/payload/heading", Message = "源朝向须为数字键盘方向1/2/3/4/6/7/8/9" });
        if (view.Direction is { } value and not (>= 0 and <= 7))
            issues.Add(new ValidationIssue { Path="/payload/direction", Message="图像方向须为0..7" });
        if (view.Model is not null && string.IsNullOrWhiteSpace(view.Model))
            issues.Add(new ValidationIssue{Path="/payload/model",Message="外观须为非空模型键"});
        // Reads the raw JSON because the typed record cannot tell a missing offset_y from zero. A
        // non-object value (including JSON null), any extra key, a missing offset_y, frame_rate ≤
        // 0 or a blank effect_key all produce the one issue.
        if (doc.Payload is { ValueKind: JsonValueKind.Object } root &&
            root.TryGetProperty("head_effect", out var headEffect) &&
            (headEffect.ValueKind != JsonValueKind.Object ||
            headEffect.EnumerateObject().Any(field => field.Name is not ("effect_key" or "frame_rate" or "offset_y")) ||
                !headEffect.TryGetProperty("offset_y", out _) ||
                view.HeadEffect is not { FrameRate: > 0 } effect || string.IsNullOrWhiteSpace(effect.EffectKey)))
            issues.Add(new ValidationIssue { Path = "/payload/head_effect", Message = "头顶特效须声明已登记effect_key、正整数frame_rate及offset_y" });
        // The action must be a bare name inside the model, so path separators and colons are
        // refused.
        if (view.Action is not null && (string.IsNullOrWhiteSpace(view.Action) || view.Action.Contains('/') ||
            view.Action.Contains('\\') || view.Action.Contains(':')))
            issues.Add(new ValidationIssue { Path="/payload/action", Message="须声明模型内的动作名" });
        // Frame count and rate are all-or-nothing with the action, e.g. frame count 4 with no
        // rate, or with no action, is reported.
        if ((view.ActionFrameCount.HasValue || view.ActionFrameRate.HasValue) &&
            (view.Action is null || view.ActionFrameCount is not > 0 || view.ActionFrameRate is not > 0))
            issues.Add(new ValidationIssue { Path="/payload/action_frame_count", Message="动作帧数和帧率须与动作名一并声明为正整数" });
        // Presence is tested on the raw payload, so an explicit "appearance_ref": null still
        // enters this branch.
        if (doc.Payload is { ValueKind: JsonValueKind.Object } payload && payload.TryGetProperty("appearance_ref", out var appearance))
        {
            if (view.Model is not null) issues.Add(new ValidationIssue { Path="/payload/model", Message="静态模型与角色外观引用须二选一" });
            if (view.Action is not null) issues.Add(new ValidationIssue { Path="/payload/action", Message="目录动作只适用于NPC模型外观" });
            CharacterTextParameters.ValidateCharacter(appearance, "/payload/appearance_ref", null, issues);
            // A null AppearanceRef also fails this check, since its Kind is then null.
            if (view.AppearanceRef?.Kind is not ("domain_fact" or "literal")) issues.Add(new ValidationIssue{ Path="/payload/appearance_ref", Message="页面外观须引用可独立解析的同账号角色" });
        }
        // The only accepted mode is base_equipped, and only alongside an appearance reference.
        if (view.AppearanceMode is not null && (view.AppearanceMode != "base_equipped" || view.AppearanceRef is null))
            issues.Add(new ValidationIssue{ Path="/payload/appearance_mode", Message="base_equipped 只用于同账号角色外观引用" });
        // Null and 0 are both accepted; any other hue is an error rather than being treated as
        // zero.
        if (view.Hue is not null and not 0)
            issues.Add(new ValidationIssue{ Path="/payload/hue", Message="非零头像色相尚未支持，保留源缺口，禁止当作零" });
        if (view.Extra is { Count: >0 }) issues.Add(new ValidationIssue { Path="/payload", Message="NPC视图含未登记字段" });
        // Runs on the raw payload regardless of earlier issues; the payload is known to be an
        // object at this point.
        ContentValidator.ValidateEmojiTiming(doc.Payload!.Value, "/payload", issues);
        CharacterTextParameters.Validate(doc.Payload!.Value, "/payload", issues, null);
        return issues;
    }
}
