/*
 * Immutable outcome of applying a skill book to a pet, covering slot changes, the shared pity
 * counter before and after, and the updated skills.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>
    /// Error code and message are optional and default to null when omitted.
    /// </summary>
    public sealed record PetSkillBookApplyResult(
        bool IsValid,
        long PetId,
        string? AppliedSkillName,
        bool AddedNewSlot,
        string? OverwrittenSkillName,
        bool TriggeredSharedPityGuarantee,
        int SharedPityCounterBefore,
        int SharedPityCounterAfter,
        IReadOnlyList<string> UpdatedSkills,
        string? ErrorCode = null,
        string? ErrorMessage = null);
}
