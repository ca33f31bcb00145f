/*
 * Immutable record holding one mount's benchmark state, with non-null defaults so an instance
 * needs no setup.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.DirectorBenchmark
{
    public sealed record BenchmarkMountSnapshot
    {
        public long OwnerMemberId { get; init; }
        public int ShapeId { get; init; }
        public string Name { get; init; } = string.Empty;
        public string Race { get; init; } = "公共";
        public int Level { get; init; }
        public double InitialGrowth { get; init; }
        public double PostNatalGrowth { get; init; }
        public double TotalGrowth { get; init; }
        /// <summary>
        /// Defaults to 1.0, the neutral multiplier.
        /// </summary>
        public double InnerPillMultiplier { get; init; } = 1.0;
        public int Goodwill { get; init; } = 100;
        public int Satiety { get; init; } = 100;
        public int OrnamentRealm { get; init; }
        /// <summary>
        /// Record equality compares this list by reference, so snapshots with equal skills in
        /// separate lists are unequal.
        /// </summary>
        public IReadOnlyList<string> Skills { get; init; } = System.Array.Empty<string>();
    }
}
