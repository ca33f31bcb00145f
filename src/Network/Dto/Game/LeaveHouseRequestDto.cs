/*
 * Leaving a house needs no request fields; the reply gives success or a reason, the destination
 * map, the spawn point and an optional pose.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class LeaveHouseRequestDto
{
}

public sealed class LeaveHouseResponseDto
{
    public WorldPoseDto? WorldPose { get; set; }
    public bool Ok { get; set; }
    public string? Reason { get; set; }
    public int MapId { get; set; }
    public int SpawnX { get; set; }
    public int SpawnY { get; set; }
}
