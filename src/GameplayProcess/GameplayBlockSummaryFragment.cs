using System.Collections.Generic;
using Lordemex.SharedLogic.ConfigRelease;

namespace Lordemex.SharedLogic.GameplayProcess;

/// <summary>
/// 单个积木渲染出的阶段卡片段：标题、中文摘要句、旋钮胶囊与引用的敌群/奖励表。
/// </summary>
public sealed record GameplayBlockSummaryFragment(
    string BlockType,
    string BlockTitleZh,
    string SummarySentenceZh,
    IReadOnlyList<StageKnobCapsuleDto> KnobCapsules,
    IReadOnlyList<string> EncounterRefs,
    IReadOnlyList<string> RewardTableRefs);
