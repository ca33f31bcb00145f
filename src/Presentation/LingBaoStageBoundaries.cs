namespace Lordemex.SharedLogic.Presentation
{
    // 灵宝礼赞阶段边界描述（表现层专供）
    public readonly record struct LingBaoStageBoundaries(
        int PreStartTick,        // 预备帧起始
        int PreEndTick,          // 预备帧结束
        int MainStartTick,       // 主赞起始
        int MainEndTick,         // 主赞结束
        int PostStartTick,       // 尾韵起始
        int PostEndTick,         // 尾韵结束
        bool ShortAborted,       // 预备期打断短提示
        bool ShowPre,            // 是否呈现预备段
        bool ShowMain,           // 是否应触发主赞
        bool ShowPost,           // 是否应触发尾韵
        int TotalDurationTicks   // 阶段总帧长
    );
}
