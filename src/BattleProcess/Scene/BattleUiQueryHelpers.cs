/*
 * Builds battle UI data by turning each non-null item registry entry into an ItemSummaryData
 * carrying its id and name.
 */
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.BattleProcess.Scene;

namespace Lordemex.SharedLogic.BattleProcess.Scene
{
    public static class BattleUiQueryHelpers
    {
        /// <summary>æ„å»ºèƒŒåŒ…ç‰©å“æ‘˜è¦åˆ—è¡¨ï¼Œä¾› UI å±‚å±•ç¤º</summary>
        public static List<ItemSummaryData> BuildItemSummaries()
        {
            var list = new List<ItemSummaryData>();
            // The list keeps the order in which All() yields items.
            foreach (var item in Lordemex.SharedLogic.BattleProcess.Item.ItemRegistry.All())
            {
                // Null entries are dropped, so the list can be shorter than the registry; an empty
                // registry gives an empty list.
                if (item == null) continue;
                // The registry holds no counts, so Count is always 0.
                list.Add(new ItemSummaryData(item.Id, item.Name, 0));
            }
            return list;
        }

        /// <summary>è·å–æŠ€èƒ½çš„å®¢æˆ·ç«¯æç¤ºï¼ˆé¢„ç•™å ä½é€»è¾‘ï¼‰</summary>
        public static SkillClientHintData GetSkillClientHint(string skillId)
        {
            return null;
        }
    }
}
