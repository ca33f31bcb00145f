/*
 * Decides, from four flags, whether a double-reward multiplier may apply to a currency key or an
 * economy pool tier. Currency keys are matched case-insensitively; blank, merit and unrecognised
 * keys are never doubled. The pool check blocks only the endgame breakthrough tier, and only while
 * rare-drop isolation is on.
 */
using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 双倍点掩码声明（声明定型，默认铁律合规）。
/// </summary>
public sealed record DoublePointIsolationMask
{
    public DoublePointIsolationMask(bool AllowDoubleExp = true, bool AllowDoubleBaseSilver = false, bool IsolateMerit = true, bool IsolateHighDiffRareDrop = true)
    {
        this.AllowDoubleExp = AllowDoubleExp;
        this.AllowDoubleBaseSilver = AllowDoubleBaseSilver;
        this.IsolateMerit = IsolateMerit;
        this.IsolateHighDiffRareDrop = IsolateHighDiffRareDrop;
    }

    public bool AllowDoubleExp { get; init; }
    public bool AllowDoubleBaseSilver { get; init; }
    public bool IsolateMerit { get; init; }
    public bool IsolateHighDiffRareDrop { get; init; }

    /// <summary>
    /// Only the two isolation flags count here; the two allow flags have no effect on compliance.
    /// </summary>
    public bool IsCompliantWithIronLaw => IsolateMerit && IsolateHighDiffRareDrop;

    public bool CanApplyDoubleToCurrency(string? currencyKey)
    {
        if (string.IsNullOrWhiteSpace(currencyKey))
        {
            return false;
        }

        // Merit is refused whatever IsolateMerit holds, so that flag changes only
        // IsCompliantWithIronLaw.
        if (string.Equals(currencyKey, "merit", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        if (string.Equals(currencyKey, "exp", StringComparison.OrdinalIgnoreCase))
        {
            return AllowDoubleExp;
        }

        // Both silver keys share one flag; with Default, "SILVER" returns false.
        if (string.Equals(currencyKey, "silver", StringComparison.OrdinalIgnoreCase) || string.Equals(currencyKey, "reserve_silver", StringComparison.OrdinalIgnoreCase))
        {
            return AllowDoubleBaseSilver;
        }

        // Any other key, for example "gold", falls through to false.
        return false;
    }

    public bool CanApplyDoubleToPool(EconomyPoolTier poolTier)
    {
        // Every other tier returns true, even with isolation on.
        if (IsolateHighDiffRareDrop && poolTier == EconomyPoolTier.Pool2_EndgameBreakthroughBound)
        {
            return false;
        }

        return true;
    }

    public void Deconstruct(out bool AllowDoubleExp, out bool AllowDoubleBaseSilver, out bool IsolateMerit, out bool IsolateHighDiffRareDrop)
    {
        AllowDoubleExp = this.AllowDoubleExp;
        AllowDoubleBaseSilver = this.AllowDoubleBaseSilver;
        IsolateMerit = this.IsolateMerit;
        IsolateHighDiffRareDrop = this.IsolateHighDiffRareDrop;
    }

    /// <summary>
    /// Default matches the constructor defaults: exp doubling on, base silver off, both isolations
    /// on, so Default is compliant.
    /// </summary>
    public static DoublePointIsolationMask Default { get; } = new(true, false, true, true);
}
