// Copy that stays out of the build (listed in the project file): moved unchanged from EconomyFramework.cs;
// the built HealthDimension is in ModuleHealthCardContracts.cs.
namespace Lordemex.SharedLogic.Interoperability
{
    public enum HealthDimension
    {
        EntryReachable = 1,
        EncounterSkillsValid = 2,
        ItemFieldsComplete = 3,
        PoolBindingCompliant = 4,
        LockoutConfigured = 5,
        LedgerConnected = 6
    }
}
