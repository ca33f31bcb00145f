/*
 * Holds three badge display strings, a quest flag and three optional normalized strings as one
 * immutable value. Being a readonly record struct, two instances are equal when all seven
 * properties match. The constructor and Deconstruct use the same parameter order, so
 * deconstructing and passing the parts back in rebuilds an equal value.
 */
using System;
namespace Lordemex.SharedLogic.Character;

public readonly record struct FormattedBadges : IEquatable<FormattedBadges>
{
    /// <summary>
    /// The three normalized values default to null, so callers may pass only the first four
    /// arguments.
    /// </summary>
    public FormattedBadges(string Stack, string BottomText, string TopRightText, bool IsQuest, string? NormalizedType = null, string? NormalizedLevel = null, string? NormalizedQuality = null)
    {
        this.Stack = Stack;
        this.BottomText = BottomText;
        this.TopRightText = TopRightText;
        this.IsQuest = IsQuest;
        this.NormalizedType = NormalizedType;
        this.NormalizedLevel = NormalizedLevel;
        this.NormalizedQuality = NormalizedQuality;
    }

    /// <summary>
    /// Init-only setters let a with-expression copy an instance while replacing selected
    /// properties.
    /// </summary>
    public string Stack { get; init; }

    public string BottomText { get; init; }

    public string TopRightText { get; init; }

    public bool IsQuest { get; init; }

    public string? NormalizedType { get; init; }

    public string? NormalizedLevel { get; init; }

    public string? NormalizedQuality { get; init; }

    /// <summary>
    /// A positional pattern must bind all seven outputs in this order, for example var (s, b, t, q,
    /// ty, l, qu) = badges.
    /// </summary>
    public void Deconstruct(out string Stack, out string BottomText, out string TopRightText, out bool IsQuest, out string? NormalizedType, out string? NormalizedLevel, out string? NormalizedQuality)
    {
        Stack = this.Stack;
        BottomText = this.BottomText;
        TopRightText = this.TopRightText;
        IsQuest = this.IsQuest;
        NormalizedType = this.NormalizedType;
        NormalizedLevel = this.NormalizedLevel;
        NormalizedQuality = this.NormalizedQuality;
    }
}
