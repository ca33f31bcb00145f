/*
 * Skin fallback reason codes with explicit values; None is zero, the default.
 */
namespace Lordemex.SharedLogic.Presentation;

public enum Pan12SkinFallbackReason
{
    None = 0,
    NoSkinEquipped = 1,
    CatalogMiss = 2,
    EmptyLayers = 3,
    MissingWdfAsset = 4,
    DecodeFailed = 5,
    DirectionMismatch = 6,
    FrameStructureMismatch = 7,
    RuntimeFailure = 8,
}
