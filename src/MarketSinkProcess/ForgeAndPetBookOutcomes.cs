/*
 * Immutable records carry the outcomes of a book merge, an equipment breakdown and an essence
 * exchange, each with optional null error fields, while a mutable class tracks pet book pool
 * state.
 */
namespace Lordemex.SharedLogic.MarketSinkProcess
{
    public sealed record BookIronTwoInOneResult(bool IsValid, bool IsBook, int InputLevel, int OutputLevel, string SlotType, int OutputItemTemplateId, long SilverCost, string? ErrorCode = null, string? ErrorMessage = null);

    public sealed record EquipmentDecomposeResult(bool IsValid, int DecomposedTemplateId, int EquipLevel, bool IsLingShi, int GrowthDustTemplateId, string GrowthDustNameZh, int GrowthDustCount, int EssenceTemplateId, string EssenceNameZh, int EssenceCount, string? ErrorCode = null, string? ErrorMessage = null);

    public sealed record EssenceTenInOneExchangeResult(bool IsValid, int ConsumedEssenceTemplateId, int ConsumedEssenceCount, int GrantedBookTemplateId, string SelectedSlotType, int SelectedBookLevel, string? ErrorCode = null, string? ErrorMessage = null);

    public sealed class SharedPetBookPoolState
    {
        public List<long> MainPetIds { get; set; } = new();
        /// <summary>
        /// Each pet id maps to a set, so locking the same skill name twice leaves one entry.
        /// </summary>
        public Dictionary<long, HashSet<string>> LockedRedSkillsByPet { get; set; } = new();
        /// <summary>
        /// A single counter for the whole state, not one per pet.
        /// </summary>
        public int SharedPityCounter { get; set; } = 0;
        public int TotalBooksApplied { get; set; } = 0;
    }
}
