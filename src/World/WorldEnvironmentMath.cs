/*
 * Pure, stateless helpers for ambient sound gain, ambient replay delay and sprite sort anchors.
 * Gain multiplies a linear distance falloff by event volume and user volume. Delay turns frame
 * counts at 30 fps into seconds.
 */
namespace Lordemex.SharedLogic.World;

/// <summary>可逆动画与环境音的纯解析层。节奏底座是官方 30fps。</summary>
public static class WorldEnvironmentMath
{
    public const float DefaultAudioFps = 30f;

    /// <summary>距离衰减音量：真实距离 / 音量百分比 / 玩家设置三者相乘。</summary>
    public static float ComputeAmbientSoundGain(
        float listenerX,
        float listenerY,
        float sourceX,
        float sourceY,
        float fieldRadius,
        float eventVolumePercent,
        float sfxUserVolume = 100f,
        bool sfxEnabled = true)
    {
        // Any disabled or non-positive input gives silence, which also keeps a zero radius out of
        // the division below.
        if (!sfxEnabled || fieldRadius <= 0f || eventVolumePercent <= 0f || sfxUserVolume <= 0f)
            return 0f;

        float dx = listenerX - sourceX;
        float dy = listenerY - sourceY;
        float distance = MathF.Sqrt(dx * dx + dy * dy);
        if (distance >= fieldRadius)
            return 0f;

        // Linear falloff: a distance of 5 with a radius of 20 gives 0.75.
        float distanceAttenuation = Math.Clamp(1f - distance / fieldRadius, 0f, 1f);
        float eventVolume = Math.Clamp(eventVolumePercent / 100f, 0f, 1f);
        float userVolume = Math.Clamp(sfxUserVolume / 100f, 0f, 1f);
        return Math.Clamp(distanceAttenuation * eventVolume * userVolume, 0f, 1f);
    }

    /// <summary>环境音重播延迟：官方帧间隔底座 + 范围抖动。</summary>
    public static float ResolveAmbientReplayDelaySec(int intervalFrames, int intervalRangeFrames, float random01)
    {
        int baseFrames = Math.Max(0, intervalFrames);
        int jitterFrames = Math.Max(0, intervalRangeFrames);
        float clampedRandom = Math.Clamp(random01, 0f, 1f);
        // Example: 60 base frames, 30 range frames and random 0.5 give (60 + 15) / 30 = 2.5 s.
        float delaySec = (baseFrames + jitterFrames * clampedRandom) / DefaultAudioFps;
        // A 0.1 s floor means zero intervals never produce a zero delay.
        return Math.Max(0.1f, delaySec);
    }

    /// <summary>
    /// 综合 Sprite 排序锚点计算：
    ///   1. SortedAnchorPx = anchorY - maskSortLift（排序用上方锚点）
    ///   2. Offset = baseOffset + maskSortLift（保持绘制位置像素不变）
    /// </summary>
    public static (float SortedAnchorPx, float EffectiveOffsetYPx) ComputeSortedSpriteAnchorAndOffsetY(
        float anchorY,
        float baseOffsetY,
        int maskSortLift)
    {
        // The anchor is lowered by the lift and the offset raised by the same amount, so the drawn
        // pixel stays put. Example: anchorY 100 with lift 8 sorts at 92 and draws at baseOffsetY +
        // 8.
        return (
            SortedAnchorPx: anchorY - maskSortLift,
            EffectiveOffsetYPx: baseOffsetY + maskSortLift);
    }
}
