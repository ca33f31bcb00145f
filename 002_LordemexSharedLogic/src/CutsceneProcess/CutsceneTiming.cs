/*
 * Holds a single frame-rate constant, marked obsolete, that forwards an older timing value.
 */
namespace Lordemex.SharedLogic.CutsceneProcess;

[Obsolete("已收敛至 Lordemex.SharedLogic.ContentProcess.ContentPresentationConstants，仅作经典组件库保护门过渡转发。")]
public static class CutsceneTiming
{
    public const int FramesPerSecond = 60;
}
