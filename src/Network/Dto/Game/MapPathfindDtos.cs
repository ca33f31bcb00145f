/*
 * Holds the route-finding request and response shapes and the moving-platform state shapes, none
 * with JsonPropertyName, so their keys follow whatever naming policy the serializer is given. A
 * request names a start and an end by scene, coordinates and layer, with an optional NPC or spawn
 * target and flags about travel options. The response gives reachability, a total cost, an
 * optional reason and a list of legs. Each leg's Kind is meant to match one of the MapPathLegDto
 * constants, and all leg fields sit side by side in one flat class. Platform parts, riders, state
 * and landings all inherit current and target world coordinates from MapPlatformPoseDto.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class MapPathfindRequestDto
{
    public int FromScene { get; set; }
    public float FromX { get; set; }
    public float FromY { get; set; }
    public int ToScene { get; set; }
    public float ToX { get; set; }
    public float ToY { get; set; }
    public string? TargetNpcId { get; set; }
    /// <summary>
    /// Unlike the nullable TargetNpcId and TargetSpawnId, the name starts as an empty string, so it
    /// is null only if a caller or the payload sets it so.
    /// </summary>
    public string TargetNpcName { get; set; } = "";
    public string? TargetSpawnId { get; set; }
    /// <summary>
    /// The three Allow flags default to true, so leaving them unset sends true, and excluding one
    /// needs an explicit false.
    /// </summary>
    public bool AllowFly { get; set; } = true;
    public bool AllowCityFlag { get; set; } = true;
    public bool AllowSuperFlag { get; set; } = true;
    public bool CurrentMapOnly { get; set; }
    public bool PreviewMapRoute { get; set; }
    public int FromLayer { get; set; }
    public int ToLayer { get; set; }
}

public sealed class MapPathfindResponseDto
{
    public bool Reachable { get; set; }
    public float TotalCost { get; set; }
    public bool ExactPositionRevealed { get; set; } = true;
    public string? Reason { get; set; }
    public List<MapPathLegDto> Legs { get; set; } = new();
}

public sealed class MapPathPointDto
{
    public float X { get; set; }
    public float Y { get; set; }
}

public sealed class MapPathLegDto
{
    /// <summary>
    /// Kind is a plain string defaulting to empty, so nothing in this class limits it to these five
    /// values; comparing against the constants keeps spellings in step.
    /// </summary>
    public const string KindWalkToDoor = "walk_to_door";
    public const string KindTeleportStatic = "teleport_static";
    public const string KindArriveFinal = "arrive_final";
    public const string KindUseItem = "use_item";
    public const string KindTeleportNpc = "teleport_npc";

    public string Kind { get; set; } = "";
    public bool WorldManaged { get; set; }
    public int Scene { get; set; }
    public float WalkX { get; set; }
    public float WalkY { get; set; }
    public List<MapPathPointDto> Waypoints { get; set; } = new();
    public int ToScene { get; set; }
    public float LandX { get; set; }
    public float LandY { get; set; }
    public int NavLayer { get; set; }
    public bool ExactPosition { get; set; }
    public string ItemUseKind { get; set; } = "";
    public int BagPage { get; set; }
    public int BagSlot { get; set; }
    public int EndpointIndex { get; set; }
    public int NpcId { get; set; }
    public string NpcNodeId { get; set; } = "";
    public string NpcOptionId { get; set; } = "";
}

/// <summary>
/// Not sealed because the part, rider, state and landing types derive from it, each adding its own
/// fields to the current and target world coordinates.
/// </summary>
public class MapPlatformPoseDto
{
    public double WorldX { get; set; }
    public double WorldY { get; set; }
    public double TargetWorldX { get; set; }
    public double TargetWorldY { get; set; }
}

public sealed class MapPlatformActionFramesDto
{
    public int[] Frames { get; set; } = Array.Empty<int>();
    public int[] WaitTimes { get; set; } = Array.Empty<int>();
}

public sealed class MapPlatformPartDto : MapPlatformPoseDto
{
    public string Id { get; set; } = "";
    public int ShapeId { get; set; }
    public uint EntryUid { get; set; }
    public string AssetSha256 { get; set; } = "";
    public string PackName { get; set; } = "";
    /// <summary>
    /// Action starts as stand while Actions stays null until set, so a part may arrive with no
    /// action table at all.
    /// </summary>
    public string Action { get; set; } = "stand";
    public Dictionary<string, MapPlatformActionFramesDto>? Actions { get; set; }
    public bool Fixed { get; set; }
    public int SourceZ { get; set; }
    public int Direction { get; set; }
}

public sealed class MapPlatformRiderDto : MapPlatformPoseDto
{
    public long AccountId { get; set; }
    public MapPlatformRenderDto Render { get; set; } = new();
    public bool MovementLocked { get; set; }
}

public sealed class MapPlatformCellPatchDto
{
    public int[] Rect { get; set; } = Array.Empty<int>();
    public bool Blocked { get; set; }
}

public sealed class MapPlatformExtraOpacityDto
{
    public int Layer { get; set; }
    public double Opacity { get; set; }
    public double TargetOpacity { get; set; }
    public double RemainingMs { get; set; }
}

public sealed class MapPlatformRenderDto
{
    public string VisualFloor { get; set; } = "";
    public int ActorMaskLayer { get; set; }
    public int SourceOrderLayer { get; set; }
    public int SourceZ { get; set; }
    public List<int> DisabledMapMaskLayers { get; set; } = new();
    public List<MapPlatformExtraOpacityDto> ExtraLayers { get; set; } = new();
}

public sealed class MapPlatformStateDto : MapPlatformPoseDto
{
    public int MapId { get; set; }
    public int Phase { get; set; }
    public double ServerTimeMs { get; set; }
    public double ElapsedFrames { get; set; }
    public double RemainingMs { get; set; }
    public List<MapPlatformPartDto> Parts { get; set; } = new();
    public List<MapPlatformRiderDto> Riders { get; set; } = new();
    public List<MapPlatformCellPatchDto> CellPatches { get; set; } = new();
    /// <summary>
    /// View is nullable, unlike a rider's Render, which starts as a fresh instance.
    /// </summary>
    public MapPlatformRenderDto? View { get; set; }
}

public sealed class MapPlatformLandingDto : MapPlatformPoseDto
{
    public int SceneId { get; set; }
    public int NavLayer { get; set; }
}
