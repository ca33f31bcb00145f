/*
 * Keeps an obsolete static entry point that forwards the balloon visible-frame count to
 * ContentPresentationConstants.
 */
namespace Lordemex.SharedLogic.CutsceneProcess;

using System;
using Lordemex.SharedLogic.ContentProcess;

/// <summary>经典组件库保护旧入口：出口合并为 ContentPresentationConstants，保留API形状与生命周期。</summary>
[Obsolete("已收敛至 Lordemex.SharedLogic.ContentProcess.ContentPresentationConstants，仅作经典组件库保护门过渡转发。")]
public static class CutsceneArt
{
    public static int BalloonVisibleFrames => ContentPresentationConstants.BalloonVisibleFrames;
}
