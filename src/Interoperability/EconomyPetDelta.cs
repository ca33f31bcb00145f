namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 灵兽增量指令 (5代 Guard/Silence 与净化恢复模式下产生的精灵货币)
/// </summary>
public sealed record EconomyPetDelta
(
    /// <summary>
    /// 灵兽模板 ID
    /// </summary>
    int PetTemplateId,

    /// <summary>
    /// 获得的数量 (仅 NORMAL 精灵蛋模式支持多数量)；触发锁池的实例性精灵必须严格为 1。
    /// </summary>
    int DeltaCount = 1,

    /// <summary>
    /// 初始化等级 (BRoll/HUGE 中奖精灵为 0，携带置顶/赠送基础等级时可传 1)
    /// </summary>
    int InitialLevel = 0,

    /// <summary>
    /// 变种异色属性 (色灵= true)
    /// </summary>
    bool IsVariant = false,

    /// <summary>
    /// 幼崽形态属性 (蛋/幼体 = true, 成长期 = false)
    /// </summary>
    bool IsBaby = true,

    /// <summary>
    /// 归属抽池层级 (独立实例池锁精灵必须标记为 POOL1)
    /// </summary>
    EconomyPoolTier PoolTier = EconomyPoolTier.Pool1_CoreGrowthBound,

    /// <summary>
    /// 绑定状态 (锁池后通常为 true)
    /// </summary>
    bool IsBound = true,

    /// <summary>
    /// 核对红线: 如果并发同步调用 Delta 协议，必须由 Driver 初始化 TargetPetInstanceId 指定操作的持久化实例 ID，
    /// 严禁使用 position 中间态指针 (SyncProtocol::PetSystem) 操作多精灵，防止并发漂移
    /// </summary>
    string? TargetPetInstanceId = null,

    /// <summary>
    /// 确权创建初始化附带技能 ID 切片 (符合 [9-19] 技能切片字段映射)
    /// </summary>
    IReadOnlyList<int>? GuaranteedSkillIds = null
);
