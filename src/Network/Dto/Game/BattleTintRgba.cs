/*
 * An immutable float RGBA colour with a few preset tints and a hex-string parser. TryParseHex
 * strips an optional prefix, then chooses the short form, where each of 3 or 4 digits is scaled by
 * 15, or the long form, where each of 6 or 8 paired digits is scaled by 255. It reports failure
 * instead of throwing.
 */
using System;
using System.Globalization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// RGBA as floats in [0, 1].
/// </summary>
public readonly record struct BattleTintRgba(float R, float G, float B, float A)
{
    public static readonly BattleTintRgba White = new(1f, 1f, 1f, 1f);
    public static readonly BattleTintRgba StoneDefault = new(0.62f, 0.61f, 0.58f, 1f);
    public static readonly BattleTintRgba FreezeDefault = new(0.4f, 0.83f, 1f, 1f);
    public static readonly BattleTintRgba GrayDefault = new(0.55f, 0.55f, 0.55f, 1f);
    public static readonly BattleTintRgba RedDefault = new(1f, 0.23f, 0.18f, 1f);

    /// <summary>
    /// Accepts common numeric spellings: <c>#rgb</c>, <c>#rgba</c>, <c>#rrggbb</c>, <c>#rrggbbaa</c>, optional
    /// leading <c>#</c> or <c>0x</c>. Channels are 0–255 converted to 0–1.
    /// </summary>
    public static bool TryParseHex(string? hex, out BattleTintRgba rgba)
    {
        // The out value is set to White before any check, so every failed parse still hands back
        // opaque white.
        rgba = White;
        if (string.IsNullOrWhiteSpace(hex))
        {
            return false;
        }

        var s = hex.AsSpan().Trim();
        // Only one prefix is removed, either # or a 0x in any case, never both.
        if (s.StartsWith("#"))
        {
            s = s[1..];
        }
        else if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
        {
            s = s[2..];
        }

        if (s.Length == 3 || s.Length == 4)
        {
            if (!TryParseNibble(s[0], out var r4) || !TryParseNibble(s[1], out var g4) || !TryParseNibble(s[2], out var b4))
            {
                return false;
            }

            // Without a fourth digit, alpha is 15/15, which is fully opaque.
            var alpha = 15;
            if (s.Length == 4 && !TryParseNibble(s[3], out alpha))
            {
                return false;
            }

            // For example, f80 gives nibbles 15, 8 and 0, which become (1, 0.533, 0, 1).
            rgba = new BattleTintRgba(r4 / 15f, g4 / 15f, b4 / 15f, alpha / 15f);
            return true;
        }

        // Lengths other than 3, 4, 6 or 8 digits fail, including 5, 7 and an empty string left
        // after stripping the prefix.
        if (s.Length is not (6 or 8))
        {
            return false;
        }

        if (!byte.TryParse(s[..2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var r8) ||
            !byte.TryParse(s.Slice(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var g8) ||
            !byte.TryParse(s.Slice(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var b8))
        {
            return false;
        }

        byte alp = 255;
        if (s.Length == 8 && !byte.TryParse(s[6..], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out alp))
        {
            return false;
        }

        // For example, ff8000 gives bytes 255, 128 and 0, which become about (1, 0.502, 0, 1) with
        // alpha 255/255.
        rgba = new BattleTintRgba(r8 / 255f, g8 / 255f, b8 / 255f, alp / 255f);
        return true;
    }

    /// <summary>
    /// Accepts exactly the digits 0-9, a-f and A-F. Any other character yields false with a value
    /// of 0.
    /// </summary>
    private static bool TryParseNibble(char c, out int value)
    {
        if (c is >= '0' and <= '9')
        {
            value = c - '0';
            return true;
        }

        if (c is >= 'a' and <= 'f')
        {
            value = 10 + (c - 'a');
            return true;
        }

        if (c is >= 'A' and <= 'F')
        {
            value = 10 + (c - 'A');
            return true;
        }

        value = 0;
        return false;
    }
}
