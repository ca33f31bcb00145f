using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Entities;
using Lordemex.SharedLogic.BattleProcess.Status;
using Lordemex.SharedLogic.BattleProcess.Stream;
using Lordemex.SharedLogic.BattleProcess.Visual;

namespace Lordemex.SharedLogic.BattleProcess.Protocol;

/// <summary>
/// ## 协议分类
/// </summary>
/// <remarks>
/// <para>
/// 对应 Flash Global.as 里 <c>ClassTransWords</c> 注册的协议大类。
/// 战斗相关的主要是 1 战斗核心 + 2 UI + 3 战斗结果。
/// </para>
/// <para>
/// 数字值对齐 Flash <c>ClassTransWords.protocolCategoryMap</c> 的 key。
/// </para>
/// </remarks>
public enum ProtocolCategory
{
    /// <summary>
    /// Values must match the keys of the protocol category map.
    /// </summary>
    BattleProtocol = 1,        // 战斗核心协议（回合动作 + 状态信息）
    BattleUIProtocol = 2,     // 战斗UI协议（指令可选列表）
    BattleResultProtocol = 3, // 战斗结果协议（结算奖励）
    GlobalProtocol = 4        // 白名单协议（AI 单位 + 地图物体：对象位置/地图物体路径/地图传送点）—— Phase 20 战斗编辑器 UD1 披露链
}

/// <summary>
/// 战报胜者枚举（数值语义对齐手动表 battle-report-contract.md §4.1 #1·缺字段兼容默认 0）。
/// </summary>
/// <remarks>
/// <para><c>None = 0</c>：战斗未决（持续中）。</para>
/// <para><c>Ally = 1</c>：发起方胜。</para>
/// <para><c>Enemy = 2</c>：受击方胜。</para>
/// <para>
/// JSON 序列化：<see cref="JsonStringEnumConverter"/> 按枚举名序列化（"None" / "Ally" / "Enemy"）。
/// </para>
/// </remarks>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum BattleWinner
{
    /// <summary>
    /// 0 is the default, so a report missing this field reads as an undecided battle.
    /// </summary>
    None = 0,  // 0 = 未决（默认）
    Ally = 1,  // 1 = 发起方胜
    Enemy = 2   // 2 = 受击方胜
}

/// <summary>
/// 链式攻击类型（数值语义对齐手动表 battle-report-contract.md §1.3a #4·缺字段兼容默认 0）。
/// </summary>
/// <remarks>
/// <para>
/// <c>None = 0</c> = 非链式（默认）。<c>Counter = 1</c> 反击 / <c>CounterShuLuoZhou = 2</c> 弑落洲反击 /
/// <c>CounterAttack = 3</c> 横扫连击 / <c>SuperCounterAttack = 4</c> 会心连击。
/// </para>
/// </remarks>
public enum ChainTriggerKind
{
    /// <summary>
    /// 0 is the default when the field is missing, meaning an attack outside any chain.
    /// </summary>
    None = 0,  // 0 = 非链式（默认）
    Counter = 1,  // 1 = 反击
    CounterShuLuoZhou = 2,  // 2 = 弑落洲反击
    CounterAttack = 3,  // 3 = 横扫连击
    SuperCounterAttack = 4,  // 4 = 会心连击
    SkillCallSelf = 5   // 5 = 技能触发型连击（Phase 9 D1·travel_call 类技能 Proc 命中 → ExecuteActionCallSelf 重跑一轮 target 复制）
}

/// <summary>
/// 链队列模式 enum（数值语义对齐手动表 battle-report-contract.md §1.3a #11·沿 Flash ChainMode·缺字段兼容默认 0=None）。
/// </summary>
/// <remarks>
/// <para>
/// <c>None = 0</c> 老路径·不排队直接执行（产 BattleChainCommand + ChainStart + ChainEnd 三件套·沿 AppendChainTriggerRecord 老行为）。<br/>
/// <c>MergeSameTarget = 1</c> 仅合并同目标 ≤ 10 段（沿 Flash 实证实测）。<br/>
/// <c>MergeSameTargetRecursive = 2</c> 合并同目标 + 递归自反击（沿 Flash 实证递归）。<br/>
/// <c>ReplaceExisting = 3</c> 替换同目标（沿 Flash 实证替换·当前 BS 字段未触发实证）。
/// </para>
/// <para>
/// JSON 序列化：<see cref="ChainQueueModeJsonConverter"/> 显式 Snake_case 输出（"none"/"merge_same_target"/"merge_same_target_recursive"/"replace_existing"）+ 反序列化兼容（缺字段 / 未识别字符串 → None）。
/// </para>
/// </remarks>
[JsonConverter(typeof(ChainQueueModeJsonConverter))]
public enum ChainQueueMode
{
    /// <summary>
    /// Unrecognised strings and missing fields both deserialize to None through the custom
    /// converter.
    /// </summary>
    None = 0,  // 0 = 老路径不排队 (字段缺失时默认·沿 Flash ChainMode=0)
    MergeSameTarget = 1,  // 1 = MergeSameTarget (沿 Flash ChainMode=1 不递归)
    MergeSameTargetRecursive = 2,  // 2 = MergeSameTargetRecursive (沿 Flash ChainMode=2 递归)
    ReplaceExisting = 3  // 3 = ReplaceExisting (沿 Flash ChainMode=3 替换同目标)
}
