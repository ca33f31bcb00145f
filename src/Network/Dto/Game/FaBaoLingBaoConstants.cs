namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>Canonical fa-bao / ling-bao constants. Category values mirror gameplay consumers.</summary>
public static class FaBaoLingBaoConstants
{
    /// <summary>
    /// With 8 actions per point, 24 recorded actions come to 3 points under integer division.
    /// </summary>
    public const int LingYuanActionsPerPoint = 8;
    public const int MaxFaBaoSlots = 4;
    public const int MaxLingBaoSlots = 1;
    public const int MaxLingBaoLevel = 15;
    /// <summary>
    /// The category values must match the gameplay category ids they mirror.
    /// </summary>
    public const int FaBaoCategory = 1000;
    public const int LingBaoCategory = 1002;
}
