// Copy that stays out of the build (listed in the project file): moved unchanged from SharedLogic.cs (now
// BattleUiQueryHelpers.cs);
// the built copies are in src/BattleProcess/Scene/SkillPanelData.cs.
using System.Collections.Generic;

namespace Lordemex.SharedLogic.BattleProcess.Scene
{
    /// <summary>Real â†” Lordemex: UI èƒŒåŒ… / å±å¹•æ‘˜è¦ã€‚</summary>
    public sealed record ItemSummaryData(string Id, string Name, int Count, int Page = 0, int Slot = 0);

    /// <summary>Real â†” Lordemex: å®¢æˆ·ç«¯æç¤ºï¼ˆæ¸²æŸ“æ‹¼æ¥/é®ç½©é¡ºåºï¼‰ã€‚</summary>
    public sealed record SkillClientHintData(List<Lordemex.SharedLogic.BattleProcess.Skill.SpliceEntry> Splices, Lordemex.SharedLogic.BattleProcess.Skill.SkillRenderOrder RenderOrder, string? BackgroundState = null);
}
