/*
 * The class is marked Obsolete, so every use of it raises a compiler warning. At 60 frames per
 * second, 90 frames last 1.5 seconds.
 */
using System;

namespace Lordemex.SharedLogic.CutsceneProcess;

[Obsolete("已收敛至 Lordemex.SharedLogic.ContentProcess.ContentPresentationConstants，仅作经典组件库保护门过渡转发。")]
public static class CutsceneTiming
{
    public const int FramesPerSecond = 60;
}
