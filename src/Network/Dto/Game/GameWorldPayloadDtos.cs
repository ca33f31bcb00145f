/*
 * Defines immutable JSON records for a bare world point and for a fuller pose that adds scene,
 * instance owner, navigation layer and facing. The init-only setters fix each value when the
 * record is constructed or deserialized.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>世界坐标。</summary>
public sealed record WorldPointDto
{
    [JsonPropertyName("x")]
    public double X { get; init; }

    [JsonPropertyName("y")]
    public double Y { get; init; }
}

/// <summary>世界姿态。</summary>
public sealed record WorldPoseDto
{
    /// <summary>
    /// Defaults to "world" when incoming JSON leaves this key out, so a pose always names its
    /// coordinate unit.
    /// </summary>
    [JsonPropertyName("coordinate_unit")]
    public string CoordinateUnit { get; init; } = "world";

    [JsonPropertyName("scene_id")]
    public int SceneId { get; init; }

    [JsonPropertyName("instance_owner_id")]
    public long InstanceOwnerId { get; init; }

    [JsonPropertyName("nav_layer")]
    public int NavLayer { get; init; }

    [JsonPropertyName("x")]
    public double X { get; init; }

    [JsonPropertyName("y")]
    public double Y { get; init; }

    /// <summary>0=东,1=南,2=西,3=北。</summary>
    [JsonPropertyName("heading")]
    public int Heading { get; init; } = 2;
}
