/*
 * Item kinds are numbered 1 to 6, so 0, the default, has no name.
 */
namespace Lordemex.SharedLogic.BattleProcess.Item;

public enum ItemType
{
    NormalDrug = 1,
    PetDrug = 2,
    AdvancedDrug = 3,
    Wine = 4,
    SpecialTreasure = 5,
    Talisman = 6
}
