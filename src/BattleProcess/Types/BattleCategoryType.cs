/*
 * Battle categories are numbered 1 to 7, so 0, the default, has no name.
 */
namespace Lordemex.SharedLogic.BattleProcess.Types;

public enum BattleCategoryType
{
    PVE = 1,
    Activity = 2,
    Dungeon = 3,
    Story = 4,
    PVP = 5,
    Pet = 6,
    Special = 7
}
