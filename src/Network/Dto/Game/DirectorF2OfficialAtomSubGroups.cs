/*
 * Constant display names for the tray sub-groups. OrderedKeys lists all nine constants in
 * declaration order, so code that iterates the groups sees that order.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Canonical sub-group names for the 《导演专场》F2 GM4-A tray.
/// </summary>
public static class DirectorF2OfficialAtomSubGroups
{
    public const string BundleOverview = "合集速览";

    public const string CameraScene = "镜头切景";

    public const string CurtainDialogue = "幕帘对白";

    public const string ActorControl = "演员调度";

    public const string FxAndVideo = "特效播片";

    public const string AudioPostFx = "音轨后期";

    public const string ShaderSix = "光影着色器";

    public const string ParticlesAll = "官服粒子";

    /// <summary>
    /// Last entry in OrderedKeys; a new constant appears in iteration only if it is also appended
    /// there.
    /// </summary>
    public const string WarAndMiniGame = "战演与交互";

    /// <summary>Ordered list of all sub-groups.</summary>
    public static readonly IReadOnlyList<string> OrderedKeys = new[]
    {
        BundleOverview,
        CameraScene,
        CurtainDialogue,
        ActorControl,
        FxAndVideo,
        AudioPostFx,
        ShaderSix,
        ParticlesAll,
        WarAndMiniGame,
    };
}
