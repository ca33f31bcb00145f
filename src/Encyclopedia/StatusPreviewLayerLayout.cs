/*
 * Immutable value record pairing a preview layer's z-index with its X and Y offsets.
 */
namespace Lordemex.SharedLogic.Encyclopedia;

public readonly record struct StatusPreviewLayerLayout(int ZIndex, float OffsetX, float OffsetY);
