using System;
using System.Collections.Generic;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.EconomyProcess;

/// <summary>
/// 实例级组件规格化定义（用于约束宝石、装备与宠物基因的随机初始化）。
/// </summary>
public sealed class ItemInstanceRollSpec
{
    /// <summary>
    /// 指定宝石等级。为 null 时若 GemLevelMin/Max 均已设置，则在该区间内随机。
    /// </summary>
    public int? GemLevel { get; set; }

    /// <summary>
    /// 宝石等级下限（闭区间）。
    /// </summary>
    public int? GemLevelMin { get; set; }

    /// <summary>
    /// 宝石等级上限（闭区间）。
    /// </summary>
    public int? GemLevelMax { get; set; }

    /// <summary>
    /// 指定未鉴定装备的滚动幸运色位（平凡/淡蓝/天蓝/明蓝/深蓝）。
    /// </summary>
    public string? UnidentifiedLuckTier { get; set; }

    /// <summary>
    /// 是否掉落已鉴定的属性装备。
    /// </summary>
    public bool EquipmentIdentified { get; set; }

    /// <summary>
    /// 已鉴定装备的评级品质标识。
    /// </summary>
    public string? EquipmentQuality { get; set; }

    /// <summary>
    /// 宠物蛋孵化产出的宠物模板 ID 覆盖。若为 null 则回退使用掉落主 ItemTemplateId。
    /// </summary>
    public int? PetTemplateId { get; set; }

    /// <summary>
    /// 宠物静态形象外观资源标识（如 "PetModel_Wing"）。
    /// </summary>
    public string? PetModel { get; set; }

    /// <summary>
    /// 宠物孵化变异状态标识（"变异" 表示变异宠物）。
    /// </summary>
    public string? PetKind { get; set; }

    /// <summary>
    /// 是否是宠物幼体（Baby 为 true，成体为 false）。
    /// </summary>
    public bool PetIsBaby { get; set; } = true;

    /// <summary>
    /// 单次抽取强制解除绑定。为 true 时开出的项目一律标记为未绑定，否则按池等级规则判定。
    /// </summary>
    public bool? ForceUnbound { get; set; }

    /// <summary>
    /// 奖励项目可扩展元数据。
    /// </summary>
    public Dictionary<string, string>? ExtraMeta { get; set; }
}

/// <summary>
/// 基于公式的硬核配额结算规则（如基础金币、基础经验、固定火种配额）。
/// </summary>
public sealed class FormulaRewardRule
{
    /// <summary>
    /// 奖励规则唯一标识符。
    /// </summary>
    public string RuleId { get; set; } = string.Empty;

    /// <summary>
    /// 资源类型标识（如 Resource 枚举中的 "gold"、"exp"、"fuel"）。
    /// </summary>
    public string ResourceKey { get; set; } = string.Empty;

    /// <summary>
    /// 基础结算量。
    /// </summary>
    public long BaseAmount { get; set; }

    /// <summary>
    /// 等级修正系数。最终结算量增量为 等级修正系数 * 全队结算平均等级。
    /// </summary>
    public double LevelFactor { get; set; }

    /// <summary>
    /// 解密环序号（NTagLive 环数）修正系数。最终结算量增量为 环数修正系数 * 解密环序号。
    /// </summary>
    public double RingFactor { get; set; }

    /// <summary>
    /// 产出物品池等级。
    /// </summary>
    public EconomyPoolTier PoolTier { get; set; } = EconomyPoolTier.Pool1_CoreGrowthBound;

    /// <summary>
    /// 是否应用旧区收益衰减系数。
    /// </summary>
    public bool ApplyDecay { get; set; } = true;

    /// <summary>
    /// 强制解除绑定标记。
    /// </summary>
    public bool? ForceUnbound { get; set; }
}

/// <summary>
/// 加权随机掉落候选池中的单个词条定义（如特式大礼包中的具体宠物蛋条目）。
/// </summary>
public sealed class WeightedDropEntry
{
    /// <summary>
    /// 词条唯一标识符，供 RNG 隔离区强制目标测定。
    /// </summary>
    public string EntryId { get; set; } = string.Empty;

    /// <summary>
    /// 资源类型标识。若为实物掉落则为 "item" 或 "pet"，若为货币为 "gold" 等。
    /// </summary>
    public string ResourceKey { get; set; } = "item";

    /// <summary>
    /// 物品模板 ID（当 ResourceKey 为实物时必填）。
    /// </summary>
    public int? ItemTemplateId { get; set; }

    /// <summary>
    /// 结算量 / 道具数量。
    /// </summary>
    public long Amount { get; set; } = 1;

    /// <summary>
    /// 抽取权重基数。相对概率占比为 Weight / 候选池总权重。
    /// </summary>
    public int Weight { get; set; } = 100;

    /// <summary>
    /// 产出物品池等级（决定绑定铁律）。
    /// </summary>
    public EconomyPoolTier PoolTier { get; set; } = EconomyPoolTier.Pool2_EndgameBreakthroughBound;

    /// <summary>
    /// 开出物品的实例级随机生成规格。
    /// </summary>
    public ItemInstanceRollSpec? InstanceRollSpec { get; set; }
}

/// <summary>
/// 加权随机掉落池（支持保底机制）。
/// </summary>
public sealed class WeightedDropPool
{
    /// <summary>
    /// 掉落池唯一标识符。
    /// </summary>
    public string PoolId { get; set; } = string.Empty;

    /// <summary>
    /// 进入该池的触发概率（0.0 - 1.0）。1.0 代表必进。
    /// </summary>
    public double TriggerProbability { get; set; } = 1.0;

    /// <summary>
    /// 关联保底计数器键名（如 "daily_large_gift_pity"）。为 null 则不启用保底。
    /// </summary>
    public string? PityCounterKey { get; set; }

    /// <summary>
    /// 保底阈值。当本次抽取使关联计数器达到阈值时，强制触发一次并清零计数器。
    /// </summary>
    public int PityThreshold { get; set; }

    /// <summary>
    /// 池内奖项条目集合。
    /// </summary>
    public List<WeightedDropEntry> Entries { get; set; } = new();
}

/// <summary>
/// 完全独立、基于绝对概率的奖励触发规则（如每日限购权益包）。
/// </summary>
public sealed class IndependentDropRule
{
    /// <summary>
    /// 独立规则唯一标识符。
    /// </summary>
    public string RuleId { get; set; } = string.Empty;

    /// <summary>
    /// 触发绝对概率（0.0 - 1.0）。
    /// </summary>
    public double Probability { get; set; } = 0.1;

    /// <summary>
    /// 资源类型标识。
    /// </summary>
    public string ResourceKey { get; set; } = "item";

    /// <summary>
    /// 物品模板 ID。
    /// </summary>
    public int? ItemTemplateId { get; set; }

    /// <summary>
    /// 结算量 / 数量。
    /// </summary>
    public long Amount { get; set; } = 1;

    /// <summary>
    /// 产出物品池等级。
    /// </summary>
    public EconomyPoolTier PoolTier { get; set; } = EconomyPoolTier.Pool2_EndgameBreakthroughBound;

    /// <summary>
    /// 独立掉落的保底计数器键名。
    /// </summary>
    public string? PityCounterKey { get; set; }

    /// <summary>
    /// 独立掉落的保底触发阈值。
    /// </summary>
    public int PityThreshold { get; set; }

    /// <summary>
    /// 开出物品的实例级随机生成规格。
    /// </summary>
    public ItemInstanceRollSpec? InstanceRollSpec { get; set; }
}

/// <summary>
/// 南天门神荼郁垒・气运结算转盘（Wheel16）中的单个虚拟扇区定义。
/// </summary>
public sealed class Wheel16SlotConfig
{
    /// <summary>
    /// 扇区在圆盘上的索引坐标（0-15）。
    /// </summary>
    public int SlotIndex { get; set; }

    /// <summary>
    /// 资源类型标识。
    /// </summary>
    public string ResourceKey { get; set; } = "item";

    /// <summary>
    /// 物品模板 ID。
    /// </summary>
    public int? ItemTemplateId { get; set; }

    /// <summary>
    /// 结算量 / 数量。
    /// </summary>
    public long Amount { get; set; } = 1;

    /// <summary>
    /// 内部概率权重基数。
    /// </summary>
    public int Weight { get; set; } = 100;

    /// <summary>
    /// 产出物品池等级。
    /// </summary>
    public EconomyPoolTier PoolTier { get; set; } = EconomyPoolTier.Pool2_EndgameBreakthroughBound;

    /// <summary>
    /// 是否为需要广播的稀有大奖。
    /// </summary>
    public bool IsRareBroadcast { get; set; }

    /// <summary>
    /// 扇区显示名称标签。
    /// </summary>
    public string Label { get; set; } = string.Empty;

    /// <summary>
    /// 扇区唯一标识符，供 RNG 隔离区强制目标测定。
    /// </summary>
    public string SlotId { get; set; } = string.Empty;

    /// <summary>
    /// 开出物品的实例级随机生成规格。
    /// </summary>
    public ItemInstanceRollSpec? InstanceRollSpec { get; set; }
}

/// <summary>
/// 十六大虚拟扇区幸运转盘模型（Wheel16）全量结算定义。
/// </summary>
public sealed class Wheel16Config
{
    /// <summary>
    /// 转盘唯一标识符（如 "NantianGate_Rarelight"）。
    /// </summary>
    public string WheelId { get; set; } = string.Empty;

    /// <summary>
    /// 是否启用南天门十六面转盘开出模式。
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// 固定的 16 个扇区配置列表。
    /// </summary>
    public List<Wheel16SlotConfig> Slots { get; set; } = new();
}

/// <summary>
/// 动态奖励表完整定义。
/// </summary>
public sealed class RewardTableDefinition
{
    /// <summary>
    /// 奖励表唯一标识符（如 "HuaguoTree_Water", "NanTianMen_Rarelight", "Festival_SpringCleaning"）。
    /// </summary>
    public string TableId { get; set; } = string.Empty;

    /// <summary>
    /// 奖励表业务显示名称。
    /// </summary>
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// 所属体系域（如 "Quest", "Dungeon", "Festival"）。
    /// </summary>
    public string SystemDomain { get; set; } = "Quest";

    /// <summary>
    /// 基础数值配额公式结算规则集。
    /// </summary>
    public List<FormulaRewardRule> FormulaRewards { get; set; } = new();

    /// <summary>
    /// 带保底机制的加权随机抽取池集合。
    /// </summary>
    public List<WeightedDropPool> WeightedPools { get; set; } = new();

    /// <summary>
    /// 完全独立的绝对概率触发规则集合。
    /// </summary>
    public List<IndependentDropRule> IndependentDrops { get; set; } = new();

    /// <summary>
    /// 十六面幸运转盘模型（Wheel16）全量结算定义。为 null 则不启用该开出模式。
    /// </summary>
    public Wheel16Config? Wheel16 { get; set; }

    /// <summary>
    /// 双倍经验活动隔离区掩码。
    /// </summary>
    public DoublePointIsolationMask DoublePointIsolation { get; set; } = DoublePointIsolationMask.Default;
}

/// <summary>
/// 奖励结算执行上下文。
/// </summary>
public sealed class RewardEvaluationContext
{
    /// <summary>
    /// 触发结算的账号 ID。
    /// </summary>
    public long AccountId { get; set; }

    /// <summary>
    /// 触发结算的角色 ID（可选）。
    /// </summary>
    public long CharacterId { get; set; }

    /// <summary>
    /// 当前全队结算平均等级（默认为 69 级）。
    /// </summary>
    public int TeamAverageLevel { get; set; } = 69;

    /// <summary>
    /// 当前解密环序号 NTagLive（默认为 1）。
    /// </summary>
    public int RingIndex { get; set; } = 1;

    /// <summary>
    /// 当前旧区收益衰减系数（默认为 1.0，无衰减）。
    /// </summary>
    public double DecayMultiplier { get; set; } = 1.0;

    /// <summary>
    /// 当前是否处于双倍经验增益活动时段。
    /// </summary>
    public bool IsDoublePointActive { get; set; }

    /// <summary>
    /// 确定性随机数种子（用于结算结果回放）。
    /// </summary>
    public int? DeterministicSeed { get; set; }

    /// <summary>
    /// 账号级天级/跨日保底计数器看板快照。键为计数器键名，值为当前已抽取未命中次数。
    /// </summary>
    public IDictionary<string, int>? PityCounters { get; set; }

    /// <summary>
    /// RNG 隔离区强制以必中概率定位开出的候选词条 ID 或扇区唯一标识符。
    /// </summary>
    public string? RngOverrideTarget { get; set; }

    /// <summary>
    /// RNG 隔离区强制以必中概率定位开出的候选词条解析器（可选），入参为 (accountId, tableId)。
    /// </summary>
    public Func<long, string, string?>? RngOverrideResolver { get; set; }
}

/// <summary>
/// 十六面转盘单次抽取的完整开出结果报告载荷。
/// </summary>
/// <param name="WheelId">转盘标识符。</param>
/// <param name="WinningSlotIndex">命中的扇区索引坐标（0-15）。</param>
/// <param name="WinningSlot">命中的扇区完整绑定属性配置。</param>
/// <param name="RewardDelta">本次幸运转盘抽取产生的经济增量账本向量。</param>
public sealed record Wheel16DrawOutcome(
    string WheelId,
    int WinningSlotIndex,
    Wheel16SlotConfig WinningSlot,
    EconomyResourceDelta RewardDelta);
