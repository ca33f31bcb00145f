using System.Security.Cryptography;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Entities;

/// <summary>
/// 行动类型枚举。原 Magic 已合并进 Skill。
/// 由后端/展现层共享。
/// </summary>
public enum BattleActionType
{
    /// <summary>
    /// Numeric values are shared between backend and presentation; renumbering breaks both sides.
    /// </summary>
    Skill = 0,
    Item = 1,
    Defend = 2,
    Escape = 3,
    Capture = 4,
    Summon = 5,
    Recall = 6,
    Protect = 7
}

/// <summary>
/// 战斗方向：用于 Status.Direction、AddStatus 方向判定、执行判定多处引用。
/// </summary>
public enum BattleSide
{
    /// <summary>
    /// Status direction checks compare against these values, so the two sides must stay 0 and 1.
    /// </summary>
    Player1 = 0,  // 发起方 / 主动方
    Player2 = 1   // 受击方 / 对手方
}

/// <summary>
/// 任意队伍成员单位类型，用于状态层判断"敌方"、需要目标筛选的业务。
/// </summary>
public enum UnitType
{
    /// <summary>角色本体 / 玩家控制角色。</summary>
    Character = 0x01,
    /// <summary>宠物本体。</summary>
    Pet = 0x02,
    /// <summary>召唤兽，用于表现 summon 技能的临时队友身份。</summary>
    Summon = 0x03,
    /// <summary>野怪。</summary>
    WildMonster = 0x04,
    /// <summary>精英怪。</summary>
    Elite = 0x05,
    /// <summary>BOSS 怪。</summary>
    Boss = 0x06,
} 
