/*
 * Day/night clock state; with no JsonPropertyName attributes, JSON names follow the serializer's
 * configured naming policy.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class DayNightSyncDto
{
    public int    ShichenIdx        { get; set; }
    public bool   IsNight           { get; set; }
    public long   AnchorEpochMs     { get; set; }
    public int    ShichenSeconds    { get; set; }
    public int    CycleSeconds      { get; set; }
    public int    DayStartIdx       { get; set; }
    public int    DayEndIdx         { get; set; }
}
