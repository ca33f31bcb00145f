/*
 * Immutable records describing skill skin catalog entries, each holding its layers with asset
 * hash, tick timing, frame indices and position tracks, plus a probe reporting whether a candidate
 * asset exists and decodes.
 */
namespace Lordemex.SharedLogic.Presentation;

public sealed record Pan12SkillSkinLayer(
    string Sha256,
    string Format,
    int Z,
    string Blend,
    int StartTick,
    int EndTick,
    double ImgTick,
    IReadOnlyList<int> FrameIndices,
    IReadOnlyList<int> TrackX,
    IReadOnlyList<int> TrackY)
{
    /// <summary>
    /// Highest frame index the layer references, e.g. indices [3, 7, 2] give 7; an empty list also
    /// gives 0, same as [0].
    /// </summary>
    public int MaxRequiredFrameIndex => FrameIndices.Count > 0 ? FrameIndices.Max() : 0;
}

public sealed record Pan12SkillSkinEntry(
    string SetId,
    string SetName,
    int BaseMid,
    string RuleSkillId,
    string SkillName,
    string School,
    bool IsStunt,
    string RecipeId,
    int DurationTicks,
    int OriginX,
    int OriginY,
    string SoundKey,
    IReadOnlyList<Pan12SkillSkinLayer> Layers);

public readonly record struct Pan12SkinCandidateProbe(
    bool AssetExists,
    bool DecodeSucceeded,
    int DirectionCount,
    int FrameCount,
    string? Error = null)
{
    /// <summary>
    /// Both flags true; defaults to one direction and 64 frames.
    /// </summary>
    public static Pan12SkinCandidateProbe Valid(int directionCount = 1, int frameCount = 64) =>
        new(true, true, directionCount, frameCount);

    /// <summary>
    /// Both flags false and counts zero; "missing_wdf" applies only when error is null.
    /// </summary>
    public static Pan12SkinCandidateProbe Missing(string? error = null) =>
        new(false, false, 0, 0, error ?? "missing_wdf");

    /// <summary>
    /// Asset exists but decoding failed, so counts are zero; "decode_failed" fills a null error.
    /// </summary>
    public static Pan12SkinCandidateProbe DecodeError(string? error = null) =>
        new(true, false, 0, 0, error ?? "decode_failed");
}
