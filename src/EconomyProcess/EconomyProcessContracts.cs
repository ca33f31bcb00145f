using System; // 引入基础类型与验证异常类
using System.Collections.Generic; // 引入列表容器命名空间
using System.Linq; // 引入 LINQ 能力
using System.Text.Json.Serialization; // 引入 JSON 枚举/忽略序列化能力

namespace Lordemex.SharedLogic.EconomyProcess; // 共享逻辑命名空间

/// <summary>
/// 经济全链路拓扑边 DTO（单条源汇连边）。
/// </summary>
public sealed record EconomySankeyLinkDto(
    string SourceNodeId, // 源节点 Id
    string SourceTitleZh, // 源节点中文标题
    string TargetNodeId, // 目标节点 Id
    string TargetTitleZh, // 目标节点中文标题
    long Amount, // 绝对金额
    double ShareOfTotalInflowPct); // 相对全生态内生总流入的占比（%）

/// <summary>
/// 目标偏离雷达项 DTO。
/// </summary>
public sealed record TargetDeviationRadarItemDto(
    string DimensionId, // 沿用的维度 Id
    string Code, // 维度编码
    string TitleZh, // 中文标题
    string Side, // 所属侧
    long ActualAmount, // 实际金额
    double ActualSharePct, // 实际占本侧合计占比（%）
    double TargetSharePct, // 目标占比（%）
    double DeviationPct, // 偏差（%）
    bool IsAlertTriggered, // 是否触发告警
    string AlertLevel, // 告警级别
    string RecommendedDomainKey, // 推荐翻旋钮所属领域
    string RecommendedKnobKey, // 推荐翻的旋钮 Key
    string ActionHintZh); // 自然语言建议
