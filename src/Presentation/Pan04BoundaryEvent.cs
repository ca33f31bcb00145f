namespace Lordemex.SharedLogic.Presentation
{
    // Pan-04 纯表现层边界动作事件容器（不进入正式 ResultEvent）
    public sealed record Pan04BoundaryEvent(
        int Unit,                         // 所属 Unit（扫码单位）
        long TrackId,                     // 所属 Pan-04 轨道唯一ID
        double EventTick,                 // 事件发生锚点帧（tick）— 强制double精度
        int Order,                        // 同帧事件排序序号
        Pan04BoundaryEventKind Kind,
        string? AssetId = null,           // 所属图标ID（可选）
        string? TipText = null,           // 定向提示文案（可选）
        int? LingYuanDelta = null,        // 追加灵圆宝变化量（可选）
        Pan04Point? TargetPos = null,     // 定向提示目标点（可选）
        Pan04Point? ReturnPos = null,     // 回程目标点（可选）
        string? AfterimageAssetId = null  // 闪现残影资源ID（可选）
    );
}
