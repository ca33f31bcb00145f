/*
 * Declares a versioned configuration domain: each domain has a key and a current version, lists
 * its typed knobs and reports its health. Changes arrive as draft JSON, which can be previewed as
 * a diff, applied asynchronously under a named operator, or rolled back to a target version.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Lordemex.SharedLogic.Interoperability
{
    public enum KnobValueType
    {
        Int = 0,
        Float = 1,
        Percent = 2,
        Boolean = 3,
        String = 4,
        WeightTable = 5,
        EncounterRef = 6,
        RewardTableRef = 7
    }

    public interface IVersionedConfigDomain
    {
        string DomainKey { get; }
        string CurrentVersion { get; }

        IReadOnlyList<KnobDescriptor> GetKnobs();
        HealthCheckReport CheckHealth();
        
        ConfigDiffPreview PreviewDiff(string draftJson);
        ValueTask<ConfigHotReloadResult> ApplyHotReloadAsync(string draftJson, string operatorName, CancellationToken ct = default);
        ValueTask<ConfigHotReloadResult> RollbackAsync(string targetVersion, CancellationToken ct = default);
    }
}
