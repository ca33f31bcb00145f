/*
 * Holds mutable per-unit display state for a boss HP bar, a wound-reduced HP cap, MP/SP energy and
 * a hit flash, plus an immutable cue record, each keyed by a unit id. Each class derives its
 * display values from its own fields only: clamped ratios, a phase title string and a flash alpha
 * curve. No class reads another's state, so callers can set fields in any order and read the
 * derived members afterwards.
 */
using System;
using System.Globalization;

namespace Lordemex.SharedLogic.Presentation
{
    public sealed class Pan06BossBarState
    {
        public int UnitId { get; init; }
        public bool Visible { get; set; }
        public Pan06HpBarVisualStyle Style { get; set; } = Pan06HpBarVisualStyle.Standard;
        public string BossName { get; set; } = string.Empty;
        public int TotalBars { get; set; } = 1;
        public int CurrentBar { get; set; } = 1;
        public float CurrentBarRatio { get; set; } = 1f;
        public int PhaseIndex { get; set; } = 1;
        public int PhaseCount { get; set; } = 1;
        public string PhaseName { get; set; } = string.Empty;
        public string CutinAssetId { get; set; } = string.Empty;
        public bool RestoreVisibleOnRevive { get; set; }
        public int LastUpdateTick { get; set; }

        /// <summary>
        /// Only a visible bar in the multi-bar boss style is mounted, so a visible standard-style
        /// bar returns false.
        /// </summary>
        public bool ShouldMountBossBar => Visible && Style == Pan06HpBarVisualStyle.BossMulti;

        public string FormatPhaseTitle()
        {
            bool hasName = !string.IsNullOrWhiteSpace(PhaseName);
            // With PhaseIndex 2, PhaseCount 3 and PhaseName "Rage", this returns "阶段2/3 · Rage". A
            // name that already contains the phase word is returned alone, so the prefix does not
            // appear twice. With one phase or fewer, only the name is shown, or an empty string.
            if (PhaseCount > 1)
            {
                string prefix = "阶段" + PhaseIndex.ToString(CultureInfo.InvariantCulture) + "/" + PhaseCount.ToString(CultureInfo.InvariantCulture);
                if (!hasName) return prefix;
                if (PhaseName.Contains("阶段", StringComparison.Ordinal)) return PhaseName;
                return prefix + " · " + PhaseName;
            }
            return hasName ? PhaseName : string.Empty;
        }
    }

    public sealed class Pan06WoundCapState
    {
        public int UnitId { get; init; }
        public int TrueMaxHp { get; set; }
        public int CurrentHpCap { get; set; }
        public int LastDelta { get; set; }

        /// <summary>
        /// Without a positive TrueMaxHp the cap counts as full (1), so no wound appears. A cap of
        /// 600 out of 1000 gives 0.6 here and a WoundCutoffRatio of 0.4.
        /// </summary>
        public float HpCapRatio => TrueMaxHp > 0
            ? Math.Clamp(CurrentHpCap / (float)TrueMaxHp, 0f, 1f)
            : 1f;

        public float WoundCutoffRatio => Math.Clamp(1f - HpCapRatio, 0f, 1f);
        /// <summary>
        /// A ratio of 0.999 or more counts as unwounded, which absorbs float rounding.
        /// </summary>
        public bool HasWound => TrueMaxHp > 0 && HpCapRatio < 0.999f;
    }

    public sealed class Pan06EnergyState
    {
        public int UnitId { get; init; }
        public int Mp { get; set; }
        public int MaxMp { get; set; }
        public int LastMpDelta { get; set; }
        public int Sp { get; set; }
        public int MaxSp { get; set; } = 150;
        public int LastSpDelta { get; set; }

        /// <summary>
        /// Unlike the HP cap, a zero or negative max gives an empty bar (0), not a full one.
        /// </summary>
        public float MpRatio => MaxMp > 0 ? Math.Clamp(Mp / (float)MaxMp, 0f, 1f) : 0f;
        public float SpRatio => MaxSp > 0 ? Math.Clamp(Sp / (float)MaxSp, 0f, 1f) : 0f;
    }

    public sealed class Pan06HitFlashState
    {
        public int UnitId { get; init; }
        public float PeakAlpha { get; set; }
        public double DurationSeconds { get; set; }
        public double ElapsedSeconds { get; set; }
        public string Style { get; set; } = "normal";
        public int TriggerCount { get; set; }
        public int? PendingStartTick { get; set; }

        /// <summary>
        /// A duration of zero or less means the flash is never active.
        /// </summary>
        public bool IsActive => DurationSeconds > 0d && ElapsedSeconds < DurationSeconds;

        public float EvaluateAlpha()
        {
            if (!IsActive || PeakAlpha <= 0f) return 0f;

            // Full PeakAlpha is held for the first quarter of the duration, then fades along a
            // squared curve. At normalized 0.625, fade progress is 0.5 and the curve is 0.5, so
            // alpha is 0.25 × PeakAlpha.
            double normalized = Math.Clamp(ElapsedSeconds / DurationSeconds, 0d, 1d);
            const double holdUntil = 0.25d;
            if (normalized <= holdUntil) return PeakAlpha;

            double fadeProgress = (normalized - holdUntil) / (1d - holdUntil);
            double fadeCurve = Math.Clamp(1d - fadeProgress, 0d, 1d);
            return (float)(PeakAlpha * fadeCurve * fadeCurve);
        }
    }

    /// <summary>
    /// As a record struct it has value equality, so two cues with identical fields compare equal.
    /// </summary>
    public readonly record struct Pan06CueRecord(int UnitId,
                                                 int Tick,
                                                 string Text,
                                                 Pan06CueCategory Category,
                                                 Pan06CueTone Tone,
                                                 bool ShouldSpawnNewTip,
                                                 bool ShouldUpgradeToneOnly);
}
