/*
 * ActivePetInfo is a struct, so assigning it copies both fields, and changing Index on a copy
 * leaves the original unchanged. SkillCategory counts from Sect as 0.
 */
namespace Lordemex.SharedLogic.Character.Data;

public struct ActivePetInfo
{
    public PetData Pet;
    public int Index;
}

public enum SkillCategory
{
    Sect,
    Auxiliary,
    Life,
    Meridian,
    Combat,
    Special
}
