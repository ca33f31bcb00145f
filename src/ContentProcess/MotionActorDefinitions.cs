/*
 * Defines and checks the payload of a world.motion_actor_binding document. Validate runs the
 * document header checks, then requires an object payload that deserializes into a binding. It
 * then checks the operation name, positive scene and NPC ids, unknown fields, and the space and
 * motion settings. Issues accumulate in one list that is always returned, while the parsed binding
 * comes out separately. It is null when the payload is not an object or fails to deserialize.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>world.motion_actor_binding：按NPC实例点对内部同一操作身份绑定带时长位移。</summary>
public sealed class MotionActorBinding
{
    [JsonPropertyName("op")]
    public string Operation { get; set; } = "";
    [JsonPropertyName("scene_id"), JsonRequired]
    public int SceneId { get; set; }
    [JsonPropertyName("npc_id"), JsonRequired]
    public int NpcId { get; set; }
    [JsonPropertyName("space"), JsonRequired]
    public EventSpaceSettings Space { get; set; } = new();
    [JsonPropertyName("motion")]
    public EventMotionSettings? Motion { get; set; }
    /// <summary>
    /// Collects any property without a mapping so that Validate can reject unregistered fields.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>校验实例绑定；Run不会把它当作Flow、Resource或Config。</summary>
public static class MotionActorDefinitions
{
    public static List<ValidationIssue> Validate(
        ContentDocument document, out MotionActorBinding? binding)
    {
        var issues = ContentValidator.ValidateDocumentHeader(document);
        binding = null;
        if (document.Payload is not { ValueKind: JsonValueKind.Object })
        {
            issues.Add(new ValidationIssue { Path = "/payload", Message = "actor绑定须为对象" });
            return issues;
        }
        try
        {
            // JsonRequired makes a missing scene_id, npc_id or space throw, and the exception
            // message is reported as a payload issue.
            binding = JsonSerializer.Deserialize<MotionActorBinding>(document.Payload.Value.GetRawText());
        }
        catch (JsonException exception)
        {
            issues.Add(new ValidationIssue { Path = "/payload", Message = exception.Message });
            return issues;
        }
        // The document kind and the op value are checked together against
        // world.motion_actor_binding.
        if (document.Kind != "world" || binding.Operation != "motion_actor_binding")
            issues.Add(new ValidationIssue { Path = "/payload/op",
                Message = "须为world.motion_actor_binding" });
        if (binding.SceneId <= 0 || binding.NpcId <= 0)
            issues.Add(new ValidationIssue { Path = "/payload", Message = "须为真实场景/NPC身份" });
        if (binding.Extra is { Count: > 0 })
            issues.Add(new ValidationIssue { Path = "/payload", Message = "actor绑定含未登记字段" });
        if (binding.Space is null) issues.Add(new ValidationIssue
        { Path = "/payload/space", Message = "须显式空间设置" });
        else
        {
            EventSpace.Validate(binding.Space, "/payload/space", issues);
            // Beyond the general space checks, the frame must belong to the same scene, and
            // heading, move speed, direction fix and has_character must all be given.
            if (binding.Space.CoordinateSceneId != binding.SceneId ||
                !binding.Space.Heading.HasValue || !binding.Space.MoveSpeed.HasValue ||
                !binding.Space.DirectionFix.HasValue || !binding.Space.HasCharacter.HasValue)
                issues.Add(new ValidationIssue { Path = "/payload/space",
                    Message = "须有同场景frame及明确heading/speed/direction_fix/has_character" });
            // Motion settings are optional and are checked against the validated space.
            if (binding.Motion is { } settings)
                EventMotionValidation.ValidateSettings(
                    settings, binding.Space, "/payload/motion", issues);
        }
        return issues;
    }
}
