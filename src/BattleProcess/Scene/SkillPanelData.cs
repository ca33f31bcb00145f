using System.Collections.Generic;
using Lordemex.SharedLogic.BattleProcess.Skill;

namespace Lordemex.SharedLogic.BattleProcess.Scene
{
    /// <summary>
    /// 技能摘要数据：服务端 SkillData → 客户端面板展示/交互所需字段。
    /// </summary>
    public sealed record SkillSummaryData(
        string Id,
        string Name,
        string Desc,
        int Cd,
        bool NoMp,
        string TargetSide,
        int TargetCount,
        List<string>? Gate = null,
        string TargetType = "",
        string IconPath = "",
        string TargetStrategy = "",
        /// <summary>
        /// 服务端裁定的"当前是否可用"。false 时 Client 端按钮置灰。
        /// </summary>
        bool Disabled = false,
        /// <summary>
        /// 失效原因 key 列表（如 "disabled.emptyTarget"）。
        /// Client 用 Tooltip 展示给玩家。
        /// </summary>
        List<string>? DisableReasons = null,
        string UiInteractionKind = "");

    /// <summary>
    /// 物品摘要数据：背包物品 → 客户端面板展示所需字段。
    /// </summary>
    public sealed record ItemSummaryData(
        string Id,
        string Name,
        int Count,
        int Page = 0,
        int Slot = 0);

    /// <summary>
    /// 技能渲染指令（客户端 hint）：服务端报告表现元素组合，客户端据此拼装播放。
    /// 服务端只报告"有什么元素"，客户端决定怎么播放。
    /// </summary>
    public sealed record SkillClientHintData(
        List<SpliceEntry> Splices,
        SkillRenderOrder RenderOrder,
        /// <summary>
        /// 全局背景状态 key（给客户端"天空/背景"用）。由服务端策略根据场景规则计算。
        /// </summary>
        string? BackgroundState = null);
}
