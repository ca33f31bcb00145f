/*
 * Describes the JSON shapes for event movement, where settings own one route and a route owns an
 * ordered command list. With System.Text.Json, each JsonRequired property must be present in the
 * input or deserialization throws. Unrecognised keys are kept in each Extra dictionary through
 * JsonExtensionData. EventMotionActorSnapshot is a plain mutable state holder with no attributes,
 * so its JSON names follow the serializer options in use. It embeds these route and settings
 * types.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Content;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>RPG Maker MZ route 顶层结构；唯一路线命令序列。</summary>
public sealed class EventMotionRoute
{
    /// <summary>
    /// Even though false is the C# default, a missing "repeat" key fails deserialization instead of
    /// defaulting.
    /// </summary>
    [JsonPropertyName("repeat")]
    [JsonRequired]
    public bool Repeat { get; set; }

    [JsonPropertyName("skippable")]
    [JsonRequired]
    public bool Skippable { get; set; }

    [JsonPropertyName("wait")]
    [JsonRequired]
    public bool Wait { get; set; }

    /// <summary>
    /// The empty-list initializer only serves code-built instances, because the JSON must still
    /// supply "commands".
    /// </summary>
    [JsonPropertyName("commands")]
    [JsonRequired]
    public List<EventMotionCommand> Commands { get; set; } = [];

    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>RPG Maker MZ 事件页移动设置（含路线）。</summary>
public sealed class EventMotionSettings
{
    [JsonPropertyName("move_type")]
    [JsonRequired]
    public int MoveType { get; set; }

    [JsonPropertyName("move_frequency")]
    [JsonRequired]
    public int MoveFrequency { get; set; }

    [JsonPropertyName("walk_anime")]
    [JsonRequired]
    public bool WalkAnime { get; set; }

    [JsonPropertyName("step_anime")]
    [JsonRequired]
    public bool StepAnime { get; set; }

    [JsonPropertyName("passer")]
    [JsonRequired]
    public bool Passer { get; set; }

    /// <summary>
    /// The new() default is replaced by the deserialized object, and the key is required anyway.
    /// </summary>
    [JsonPropertyName("route")]
    [JsonRequired]
    public EventMotionRoute Route { get; set; } = new();

    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extra { get; set; }
}

public sealed class EventMotionActorSnapshot
{
    public string ContentInstanceId { get; set; } = "";
    public string Kind { get; set; } = "";
    public string BindingId { get; set; } = "";
    public string SessionId { get; set; } = "";
    public long AccountId { get; set; }
    public int SceneId { get; set; }
    public long InstanceOwnerId { get; set; }
    public string ScopeToken { get; set; } = "";
    public long SceneVersion { get; set; }
    public string PageId { get; set; } = "";
    public bool IsFollower { get; set; }
    public string? FollowerLeaderId { get; set; }
    public double FollowerSampleX { get; set; }
    public double FollowerSampleY { get; set; }
    public double FollowerSpeed { get; set; }
    public List<WorldPointDto> FollowerTrail { get; set; } = [];
    public double LogicalX { get; set; }
    public double LogicalY { get; set; }
    public double RealX { get; set; }
    public double RealY { get; set; }
    public int Heading { get; set; }
    /// <summary>
    /// Opacity starts at 255 rather than 0 on a freshly built snapshot.
    /// </summary>
    public double Opacity { get; set; } = 255;
    public string ActivationId { get; set; } = "";
    /// <summary>
    /// These values are nullable, so a snapshot can tell an unset value apart from 0 or false.
    /// </summary>
    public int? MoveSpeed { get; set; }
    public int? MoveFrequency { get; set; }
    public bool DirectionFix { get; set; }
    public bool Through { get; set; }
    public bool? WalkAnime { get; set; }
    public bool? StepAnime { get; set; }
    public bool? Transparent { get; set; }
    /// <summary>
    /// Two route/index pairs are kept: the current Route with RouteIndex, and OriginalRoute with
    /// OriginalRouteIndex.
    /// </summary>
    public EventMotionRoute? Route { get; set; }
    public int RouteIndex { get; set; }
    public EventMotionRoute? OriginalRoute { get; set; }
    public int OriginalRouteIndex { get; set; }
    public bool Forcing { get; set; }
    public int WaitCount { get; set; }
    public int StopCount { get; set; }
    public bool Locked { get; set; }
    public int PrelockHeading { get; set; }
    public string? LockRunId { get; set; }
    /// <summary>
    /// ApplyHeading defaults to true, unlike the other boolean flags here.
    /// </summary>
    public bool ApplyHeading { get; set; } = true;
    public bool Passer { get; set; }
    public bool? InScreen { get; set; }
    public int MoveType { get; set; }
    public EventMotionSettings? PageMotion { get; set; }
    public EventMotionStepSnapshot? Step { get; set; }
    public long CommandId { get; set; }
    public long Frame { get; set; }
    public bool PlayingAcknowledged { get; set; }
    public EventMotionActionSnapshot? Action { get; set; }
    public List<WorldActorOpacityTweenDto> OpacityTweens { get; set; } = [];
    public long? PatternResetCommand { get; set; }
    public string? Error { get; set; }
}
