namespace Lordemex.SharedLogic.Presentation;

/// <summary>Visual style for one HP bar (plain / multi-tier boss / red wound highlight).</summary>
public enum Pan06HpBarVisualStyle
{
    /// <summary>Plain HP bar.</summary>
    Standard,

    /// <summary>Boss HP bar with multiple tiers.</summary>
    BossMulti,

    /// <summary>Red wound highlight.</summary>
    WoundHighlight,
}
