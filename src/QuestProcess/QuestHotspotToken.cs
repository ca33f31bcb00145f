namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// 标题栏可点击热点：token 承载地图号/坐标（传送）或 NPC 别名/地图号/坐标（找）。
/// </summary>
public sealed record QuestHotspotToken(
    string Kind,                  // "tele" | "find"
    string TargetKey,             // 地图别名或 NPC 别名
    string DisplayText,
    int? MapId = null,
    int? X = null,
    int? Y = null);
