/*
 * Immutable records for a timed per-unit prompt and a per-unit speed rate, plus structs reporting
 * an update's outcome; derived properties compute progress and expiry from total and remaining
 * seconds.
 */
using System;
namespace Lordemex.SharedLogic.Presentation
{
    public sealed record Pan11QtePromptEntry(long Generation, string PromptId, int Unit, string PromptText, string KeyHint, string Style, double TotalDurationSeconds, double RemainingSeconds)
    {
        /// <summary>
        /// Clamped to 0..1, so 3 of 4 seconds gives 0.75 and 5 of 4 gives 1; a non-positive total
        /// yields 0, making ElapsedRatio 1.
        /// </summary>
        public double RemainingRatio => TotalDurationSeconds > 0d ? Math.Clamp(RemainingSeconds / TotalDurationSeconds, 0d, 1d) : 0d;
        public double ElapsedRatio => 1d - RemainingRatio;
        public bool IsExpired => RemainingSeconds <= 0d;
    }
    public readonly record struct Pan11QteUpdateResult(bool Accepted, bool Cancelled, bool IgnoredStaleCancel, bool ReplacedSameId, Pan11QtePromptEntry? RemovedPrompt, Pan11QtePromptEntry? ActivePrompt);
    public sealed record Pan11UnitSpeedupEntry(int Unit, float Rate, Pan11SpeedupScope Scope, string SourceId, double DurationSeconds, double RemainingSeconds)
    {
        public bool IsIndefinite => DurationSeconds <= 0d;
        /// <summary>
        /// A non-positive duration means no time limit, so such entries never expire whatever
        /// RemainingSeconds holds.
        /// </summary>
        public bool IsExpired => !IsIndefinite && RemainingSeconds <= 0d;
    }
    public readonly record struct Pan11SpeedupUpdateResult(bool Accepted, bool Cleared, int Unit, float EffectiveModelRate, float EffectiveFxRate, Pan11UnitSpeedupEntry? Entry);
}
