// Copy that stays out of the build (listed in the project file): moved unchanged from ModuleKnobContracts.cs;
// the built KnobValueType is in VersionedConfigHotReloadContracts.cs.
namespace Lordemex.SharedLogic.Interoperability;

/// <summary>开关值类型.</summary>
public enum KnobValueType
{
    Boolean,
    Number,
    Text,
}
