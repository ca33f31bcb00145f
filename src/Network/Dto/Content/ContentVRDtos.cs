/*
 * Defines the JSON shapes for content give panels, scene scope setup, seen-line marking, travel
 * and world motion, read and written by System.Text.Json under the snake_case names in
 * JsonPropertyName. Request types mark their key fields JsonRequired, so deserialization throws
 * when a payload lacks any of them, and several keep unrecognized properties in an Extra
 * dictionary through JsonExtensionData. The scene ready request extends the scope request with a
 * scope token. A world trajectory names its target by scope token, target kind, binding id, entity
 * id, activation id, command id and frame, and the motion ack repeats those fields to confirm it.
 * ContentWorldInputState has no JSON attributes and is an immutable record.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Network.Dto.Content;

/// <summary>
/// wire：`contentGivePanelData`。
/// </summary>
public sealed class ContentGivePanelDataDto
{
    /// <summary>
    /// Title and TargetType have non-empty defaults, so a panel built or read without them still
    /// shows a title and targets the "npc" kind.
    /// </summary>
    [JsonPropertyName("title")] public string Title { get; set; } = "给予";
    [JsonPropertyName("hint")] public string Hint { get; set; } = "";
    [JsonPropertyName("target_type")] public string TargetType { get; set; } = "npc";
    [JsonPropertyName("target_id")] public string TargetId { get; set; } = "";
    [JsonPropertyName("target_name")] public string TargetName { get; set; } = "";
    /// <summary>
    /// WhenWritingNull leaves pet_model_id out of the output entirely when it is null, rather than
    /// writing a JSON null.
    /// </summary>
    [JsonPropertyName("pet_model_id")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public int? PetModelId { get; set; }
    [JsonPropertyName("expected_item_ids")] public List<int> ExpectedItemIds { get; set; } = new();
    /// <summary>
    /// RequiredCount starts at 1 and ExpectedItemIds at an empty list, so a payload that omits them
    /// still reads as one item with no listed ids.
    /// </summary>
    [JsonPropertyName("required_count")] public int RequiredCount { get; set; } = 1;
    [JsonPropertyName("required_silver")] public long RequiredSilver { get; set; }
    /// <summary>
    /// Like pet_model_id, reaction_text is dropped from the output when null.
    /// </summary>
    [JsonPropertyName("reaction_text")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public string? ReactionText { get; set; }
    [JsonPropertyName("player_silver")] public long PlayerSilver { get; set; }
}

/// <summary>
/// wire：`content_scene_enter`、`content_scene_leave`、`content_scene_ready`。
/// </summary>
public class ContentSceneScopeRequestDto
{
    [JsonPropertyName("scene_id")][JsonRequired] public int SceneId { get; set; }
    [JsonPropertyName("instance_owner_id")][JsonRequired] public long InstanceOwnerId { get; set; }
    /// <summary>
    /// Because the property is JsonRequired, deserialization fails when scene_version is missing,
    /// so the default of 1 only applies to instances built in code.
    /// </summary>
    [JsonPropertyName("scene_version")][JsonRequired] public long SceneVersion { get; set; } = 1;
    /// <summary>
    /// Any JSON property not mapped above lands here on read and is written back out on
    /// serialization, so extra fields survive a round trip.
    /// </summary>
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>
/// wire：`content_scene_ready`。
/// </summary>
public sealed class ContentSceneReadyRequestDto : ContentSceneScopeRequestDto
{
    /// <summary>
    /// Adds a required scope_token on top of the inherited required scene_id, instance_owner_id and
    /// scene_version, so a ready request missing any of the four fails to deserialize.
    /// </summary>
    [JsonPropertyName("scope_token")][JsonRequired] public string ScopeToken { get; set; } = "";
}

/// <summary>wire：`content_scene_scope_needed`。</summary>
public sealed class ContentSceneScopeNeededDto
{
    [JsonPropertyName("scene_id")] public int SceneId { get; set; }
    [JsonPropertyName("instance_owner_id")] public long InstanceOwnerId { get; set; }
}

/// <summary>
/// wire：`seen_lines_mark`。
/// </summary>
public sealed class ContentSeenLinesMarkRequestDto
{
    [JsonPropertyName("flow_id")] public string FlowId { get; set; } = "";
    [JsonPropertyName("line_keys")] public List<string> LineKeys { get; set; } = new();
}

/// <summary>
/// wire：`content_travel_prepare`。
/// </summary>
public sealed class ContentTravelPrepareDto
{
    [JsonPropertyName("run_id")] public string RunId { get; set; } = "";
    [JsonPropertyName("activation_id")] public string ActivationId { get; set; } = "";
    /// <summary>
    /// There is no default instance; WorldPose stays null unless the payload or the caller supplies
    /// one.
    /// </summary>
    [JsonPropertyName("world_pose")] public WorldPoseDto WorldPose { get; set; } = null!;
    /// <summary>转场资源语义引用。</summary>
    [JsonPropertyName("transition_ref")] public string TransitionRef { get; set; } = "source.fade0";
}

/// <summary>wire：`content_travel_ack`。</summary>
public sealed class ContentTravelAckRequestDto
{
    [JsonPropertyName("run_id")][JsonRequired] public string RunId { get; set; } = "";
    [JsonPropertyName("activation_id")][JsonRequired] public string ActivationId { get; set; } = "";
    /// <summary>
    /// Only run_id, activation_id and phase are required; error and scope_token deserialize as null
    /// when absent.
    /// </summary>
    [JsonPropertyName("phase")][JsonRequired] public string Phase { get; set; } = "";
    [JsonPropertyName("error")] public string? Error { get; set; }
    [JsonPropertyName("scope_token")] public string? ScopeToken { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>
/// As a record with init-only properties, instances compare by property values and are changed by
/// making a copy with a `with` expression.
/// </summary>
public sealed record ContentWorldInputState
{
    public WorldPoseDto Pose { get; init; } = new();
    public double LogicalX { get; init; }
    public double LogicalY { get; init; }
    public int HeldHeading { get; init; }
    public bool Dash { get; init; }
    public bool MiddlePressed { get; init; }
    public string MovementKind { get; init; } = "none";
    public bool Moving { get; init; }
    public long CommandId { get; init; }
    public long Frame { get; init; }
}

/// <summary>
/// wire：`content_world_move_start` / `content_world_move_stop` / `content_world_rotate_to` / `content_world_pitch_to`。
/// </summary>
public sealed class ContentWorldMotionRequestDto
{
    [JsonPropertyName("request_id")][JsonRequired] public string RequestId { get; set; } = "";
    [JsonPropertyName("scope_token")][JsonRequired] public string ScopeToken { get; set; } = "";
    [JsonPropertyName("op")][JsonRequired] public string Operation { get; set; } = "";
    /// <summary>
    /// X, Y, Heading and Pressed are nullable, so an operation that omits them reads as null
    /// instead of zero or false, while Dash reads as false when absent.
    /// </summary>
    [JsonPropertyName("x")] public double? X { get; set; }
    [JsonPropertyName("y")] public double? Y { get; set; }
    [JsonPropertyName("heading")] public int? Heading { get; set; }
    [JsonPropertyName("pressed")] public bool? Pressed { get; set; }
    [JsonPropertyName("dash")] public bool Dash { get; set; }
    [JsonPropertyName("view")] public ContentWorldViewDto? View { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>wire：`content_world_trajectory`。</summary>
public sealed class WorldTrajectoryDto
{
    [JsonPropertyName("scope_token")] public string ScopeToken { get; set; } = "";
    /// <summary>
    /// TargetKind defaults to "player", ApplyHeading to true and Interpolation to "linear", so a
    /// trajectory that omits these fields reads with those values.
    /// </summary>
    [JsonPropertyName("target_kind")] public string TargetKind { get; set; } = "player";
    [JsonPropertyName("binding_id")] public string BindingId { get; set; } = "";
    [JsonPropertyName("entity_id")] public string EntityId { get; set; } = "";
    [JsonPropertyName("activation_id")] public string ActivationId { get; set; } = "";
    [JsonPropertyName("apply_heading")] public bool ApplyHeading { get; set; } = true;
    [JsonPropertyName("opacity_tweens")] public List<WorldActorOpacityTweenDto> OpacityTweens { get; set; } = new();
    [JsonPropertyName("effects")] public List<WorldActorEffectDto> Effects { get; set; } = new();
    [JsonPropertyName("command_id")] public long CommandId { get; set; }
    [JsonPropertyName("frame")] public long Frame { get; set; }
    /// <summary>
    /// JumpPeak and JumpCount stay null when the payload has no jump data, which keeps an absent
    /// jump distinct from zero.
    /// </summary>
    [JsonPropertyName("jump_peak")] public double? JumpPeak { get; set; }
    [JsonPropertyName("jump_count")] public int? JumpCount { get; set; }
    [JsonPropertyName("speed_world_per_second")] public double SpeedWorldPerSecond { get; set; }
    [JsonPropertyName("appearance")] public WorldActorAppearanceDto? Appearance { get; set; }
    [JsonPropertyName("pose")] public WorldPoseDto Pose { get; set; } = new();
    [JsonPropertyName("points")] public List<WorldPointDto> Points { get; set; } = new();
    [JsonPropertyName("interpolation")] public string Interpolation { get; set; } = "linear";
    [JsonPropertyName("completed")] public bool Completed { get; set; }
}

/// <summary>客户端对 world_trajectory 的确认。</summary>
public sealed class ContentWorldMotionAckRequestDto
{
    /// <summary>
    /// Only scope_token, command_id and applied are required; the other identifying fields fall
    /// back to empty strings, target kind "player" and frame 0.
    /// </summary>
    [JsonPropertyName("scope_token")][JsonRequired] public string ScopeToken { get; set; } = "";
    [JsonPropertyName("target_kind")] public string TargetKind { get; set; } = "player";
    [JsonPropertyName("binding_id")] public string BindingId { get; set; } = "";
    [JsonPropertyName("entity_id")] public string EntityId { get; set; } = "";
    [JsonPropertyName("activation_id")] public string ActivationId { get; set; } = "";
    [JsonPropertyName("command_id")][JsonRequired] public long CommandId { get; set; }
    [JsonPropertyName("applied")][JsonRequired] public bool Applied { get; set; }
    [JsonPropertyName("frame")] public long Frame { get; set; }
    [JsonPropertyName("error")] public string? Error { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>
/// actor 外观状态。
/// </summary>
public sealed class WorldActorAppearanceDto
{
    /// <summary>
    /// Transparent, WalkAnime and StepAnime are nullable so an omitted flag reads as null, whereas
    /// an omitted opacity reads as 0 and an omitted reset_pattern as false.
    /// </summary>
    [JsonPropertyName("transparent")] public bool? Transparent { get; set; }
    [JsonPropertyName("opacity")] public double Opacity { get; set; }
    [JsonPropertyName("walk_anime")] public bool? WalkAnime { get; set; }
    [JsonPropertyName("step_anime")] public bool? StepAnime { get; set; }
    [JsonPropertyName("reset_pattern")] public bool ResetPattern { get; set; }
}

/// <summary>一条透明度渐变命令。</summary>
public sealed class WorldActorOpacityTweenDto
{
    /// <summary>
    /// No field here is required, so a missing value reads as 0 or an empty tag.
    /// </summary>
    [JsonPropertyName("frames")] public int Frames { get; set; }
    [JsonPropertyName("time")] public int Time { get; set; }
    [JsonPropertyName("delta")] public double Delta { get; set; }
    [JsonPropertyName("last_s")] public double LastS { get; set; }
    [JsonPropertyName("tag")] public string Tag { get; set; } = "";
}

/// <summary>单个 actor 的效果命令。</summary>
public sealed class WorldActorEffectDto
{
    /// <summary>
    /// Operation and ResourceRef default to empty strings, and Volume and Pitch to 0, when the
    /// payload leaves them out.
    /// </summary>
    [JsonPropertyName("op")] public string Operation { get; set; } = "";
    [JsonPropertyName("resource_ref")] public string ResourceRef { get; set; } = "";
    [JsonPropertyName("volume")] public int Volume { get; set; }
    [JsonPropertyName("pitch")] public int Pitch { get; set; }
}
