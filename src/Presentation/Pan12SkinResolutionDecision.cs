/*
 * Holds the immutable outcome of resolving a skill skin for a unit: whether the skin is used, the
 * fallback reason, base and effective asset ids, nullable recipe and sound picks, chosen layers
 * and a diagnostic string.
 */
#nullable enable
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Presentation;

public sealed record Pan12SkinResolutionDecision(
    int Unit,
    int BaseMid,
    string RequestedSetId,
    bool UseSkin,
    Pan12SkinFallbackReason FallbackReason,
    string BaseAssetId,
    string EffectiveAssetId,
    string? SelectedRecipeId,
    string? SelectedSoundKey,
    IReadOnlyList<Pan12SkillSkinLayer> SelectedLayers,
    bool PreserveOriginalTickTiming,
    string Diagnostic);
