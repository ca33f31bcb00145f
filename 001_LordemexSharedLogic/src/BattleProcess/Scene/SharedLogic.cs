using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.BattleProcess.Scene;

namespace Lordemex.SharedLogic.BattleProcess.Scene
{
    /// <summary>Real â†” Lordemex: UI èƒŒåŒ… / å±å¹•æ‘˜è¦ã€‚</summary>
    public sealed record ItemSummaryData(string Id, string Name, int Count, int Page = 0, int Slot = 0);

    /// <summary>Real â†” Lordemex: å®¢æˆ·ç«¯æç¤ºï¼ˆæ¸²æŸ“æ‹¼æ¥/é®ç½©é¡ºåºï¼‰ã€‚</summary>
    public sealed record SkillClientHintData(List<Lordemex.SharedLogic.BattleProcess.Skill.SpliceEntry> Splices, Lordemex.SharedLogic.BattleProcess.Skill.SkillRenderOrder RenderOrder, string? BackgroundState = null);
}

namespace Lordemex.SharedLogic.BattleProcess.Scene
{
    /// <summary>
    /// Builds the inventory display's item summaries and reserves a lookup for a skill's client
    /// render hints; both read only shared registry state.
    /// </summary>
    public static class BattleUiQueryHelpers
    {
        /// <summary>æ„å»ºèƒŒåŒ…ç‰©å“æ‘˜è¦åˆ—è¡¨ï¼Œä¾› UI å±‚å±•ç¤º</summary>
        public static List<ItemSummaryData> BuildItemSummaries()
        {
            var list = new List<ItemSummaryData>();
            foreach (var item in Lordemex.SharedLogic.BattleProcess.Item.ItemRegistry.All())
            {
                // Null registry entries are skipped, so the list can be shorter than the registry.
                if (item == null) continue;
                // The item id fills both Id and Name, and Count is always 0, so the display shows
                // ids with zero counts.
                list.Add(new ItemSummaryData(item.Id, item.Id, 0));
            }
            return list;
        }

        /// <summary>è·å–æŠ€èƒ½çš„å®¢æˆ·ç«¯æç¤ºï¼ˆé¢„ç•™å ä½é€»è¾‘ï¼‰</summary>
        public static SkillClientHintData GetSkillClientHint(string skillId)
        {
            // Always returns null for any skillId, so callers must handle null.
            return null;
        }
    }
}
