/*
 * Contracts for entering a house instance. The request names only the owner of the house. The
 * response reports success or a reason, the template map and spawn point, furniture as a JSON
 * string, and the house's teleports.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class HouseTeleportDto
{
    public int FromMap { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public int ToMap { get; set; }
    public int Tx { get; set; }
    public int Ty { get; set; }
    public bool KeepInstance { get; set; }
}

public sealed class EnterHouseRequestDto
{
    public long TargetOwnerCharacterId { get; set; }
}

public sealed class EnterHouseResponseDto
{
    public WorldPoseDto? WorldPose { get; set; }
    public bool Ok { get; set; }
    public string? Reason { get; set; }
    public int TemplateMapId { get; set; }
    public int SpawnX { get; set; }
    public int SpawnY { get; set; }
    public long InstanceOwnerId { get; set; }
    /// <summary>
    /// Defaults to the text of an empty JSON array rather than to an empty string.
    /// </summary>
    public string FurnitureJson { get; set; } = "[]";
    public List<HouseTeleportDto> HouseTeleports { get; set; } = new();
}
