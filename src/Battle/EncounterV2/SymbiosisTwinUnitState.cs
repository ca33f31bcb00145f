/*
 * Tracks one twin unit's HP: current HP is mutable against a fixed max, aliveness follows from it,
 * and the kill round is recorded separately.
 */
namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>交互模拟量的单方血量投影。与正式运行时解耦：仅封装算法所需的血量记账、死亡标记与轮次数据，不携带 UnitRuntime 引用，便于无本体可变状态的算法层纯函数评估。</summary>
public sealed class SymbiosisTwinUnitState
{
    public int SlotIndex { get; init; }

    public string UnitNameZh { get; init; } = string.Empty;

    public int MaxHp { get; init; } = 10000;

    /// <summary>
    /// Defaults to 10000 on its own, so an initializer that sets MaxHp should also set this.
    /// </summary>
    public int CurrentHp { get; set; } = 10000;

    /// <summary>单侧判败条件：当前生命值 ≤ 0 表示已被击杀；不区分“本轮生死”等中间态。</summary>
    public bool IsAlive => CurrentHp > 0;

    /// <summary>记录被击杀所属轮次，用于让复活逻辑按“谁先死、活下来的那个”分支；为 null 表示尚未死亡。</summary>
    public int? KilledAtRound { get; set; }
}
