using System.Collections.Generic;

namespace Lordemex.SharedLogic.ConfigRelease;

/// <summary>
/// AI 战斗仿真所需的最小位置信息（定制怪覆写后的精炼视图）。
/// 仅给仿真器使用——不暴露掉落/状态/元数据等管理端需要的字段。
/// </summary>
public sealed record EncounterUnitPreviewDto(
    int Pos,
    string Role,                        // "boss" | "minion" | "empty"
    string NameZh,
    string Model,
    int Level,
    int MaxHp,
    int PhysAtk,
    int MagAtk,
    int PhysDef,
    int MagDef,
    int Speed,
    double AtbEffectiveRate,            // 0.3 / 0.4 / 0.5
    IReadOnlyList<string> Skills,
    string AiProfile);                  // "fixed_skill" | "priority_skill" | "random_hit" | "neutral_fallback"
