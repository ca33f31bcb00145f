/*
 * Numbers the quest marker an NPC can show, from None at 0 up to a main-quest turn-in marker at 5.
 */
namespace Lordemex.SharedLogic.Network.Dto.Quest
{
    public enum NpcQuestMarkerTier
    {
        None = 0,
        InProgressGrayQuestion = 1,
        SideAvailableYellowExclaim = 2,
        SideTurnInYellowQuestion = 3,
        MainAvailableGoldExclaim = 4,
        MainTurnInGoldQuestion = 5
    }
}
