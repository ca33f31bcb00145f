/*
 * Default settings for the pet book pity and exchange rules, and a root document that groups the
 * cooking draw, repair and pet book sections under a schema version and a domain key. Every
 * section property starts as a new default instance, so a freshly built document has no null
 * sections until a caller assigns one.
 */
namespace Lordemex.SharedLogic.MarketSinkProcess
{
    public sealed class PetBookPityAndExchangeConfig
    {
        public int SharedMainPetPoolMaxCount { get; set; } = 5;
        public int SharedPityGuaranteeThreshold { get; set; } = 8;
        public int ScrapBooksToHighBookCount { get; set; } = 10;
        public int LowPetBookTemplateId { get; set; } = 11005;
        public int HighPetBookTemplateId { get; set; } = 11006;
        public int XianyuLockMinRedSkillCount { get; set; } = 8;
        public long XianyuLockSlotCost { get; set; } = 500L;
    }

    public sealed class CookingRepairPetBookDocument
    {
        /// <summary>
        /// Same schema version and domain key defaults as ForgeAndDecomposeDocument.
        /// </summary>
        public string SchemaVersion { get; set; } = "1.0.0";
        public string DomainKey { get; set; } = "market_sinks";
        public CookingThreeDrawConfig CookingThreeDraw { get; set; } = new();
        public ThreeTierRepairConfig ThreeTierRepair { get; set; } = new();
        public PetBookPityAndExchangeConfig PetBookPityAndExchange { get; set; } = new();
    }
}
