namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// 任务文案中的可跳转热点令牌契约。
///
/// 仅为数据载体，不导引 UI，不产热点；解析与热点化逻辑由调用方自行组装。
/// </summary>
public sealed record QuestHotspotToken(
    string Kind,                   // npc | location | trigger
    string TargetKey,              // 原始目标键（schema 中的 npc_ref/map_ref/target_key）
    string DisplayText,            // 玩家可见的热点文本（title 可选别名）
    int? MapId = null,             // 仅 Kind=="location" 时有效 MAP key；其余 null
    int? X = null,                 // 仅 Kind=="location" 时有效
    int? Y = null                  // 仅 Kind=="location" 时有效
);
