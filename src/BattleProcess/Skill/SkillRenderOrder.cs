using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Visual;

namespace Lordemex.SharedLogic.BattleProcess.Skill;

/// <summary>
/// 技能 server 推送的渲染顺序协议 · 客户端不判顺序 · 只按 t_anchor 时间轴触发 + 异步门收口才推进
/// 沿七段书 Visual/RenderingOrder.cs L266-303
/// </summary>
public sealed class SkillRenderOrder
{
    /// <summary>与 skill.json「掉血时机秒数」相同 · 新管线主掉血时刻的唯一真值来源。</summary>
    [JsonPropertyName("掉血时机秒数")]
    public double? DamageTimingSeconds { get; set; }

    /// <summary>并行 4 通道 · 施法 / 受击 / VFX / Co · 沿 硬约束</summary>
    [JsonPropertyName("并行通道")]
    public List<ParallelChannelEntry> ParallelChannels { get; set; } = new();

    /// <summary>
    /// 同时闪烁画面效果耗尽剩余 BG 三帧公式
    /// {0:N1} 锚掉血时机秒 · {1:D3} 锚帧 00N
    /// </summary>
    [JsonPropertyName("掉血帧公式")]
    public string BloodFrameFormula { get; set; } = string.Empty;

    /// <summary>异步守门 · 待拼接 / 待法术 / 待掉血 · 收口才推进</summary>
    [JsonPropertyName("异步守门")]
    public AsyncGates? AsyncGates { get; set; }

    /// <summary>施法动作起始延迟秒数 · server 推送 · 夹击类动作序列用</summary>
    [JsonPropertyName("施法动作起始延迟秒数")]
    public double? SpellCastStartDelaySeconds { get; set; }
}

/// <summary>
/// 并行通道条目 · 一个时间锚 + 多个渲染事件 · 客户端按 t_anchor 触发
/// </summary>
public sealed class ParallelChannelEntry
{
    /// <summary>时间锚 · 客户端按此触发</summary>
    [JsonPropertyName("t_anchor")]
    public TimelineAnchor TAnchor { get; set; } = TimelineAnchor.Zero;

    /// <summary>该时间锚下的渲染事件清单 · 客户端并发推进</summary>
    [JsonPropertyName("events")]
    public List<RenderEventEntry> Events { get; set; } = new();
}

/// <summary>
/// 渲染事件条目 · 沿 Visual/RenderEvent.cs (AOT · 0 反射 + 委托闭环)
/// </summary>
public sealed class RenderEventEntry
{
    /// <summary>通道 · 施法 / 受击 / VFX / Co</summary>
    [JsonPropertyName("channel")]
    public string Channel { get; set; } = string.Empty;

    /// <summary>动效类型</summary>
    [JsonPropertyName("type")]
    public RenderEventType Type { get; set; } = RenderEventType.Unknown;

    /// <summary>动效 id</summary>
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    /// <summary>绑定到 (引用其他通道的 id)</summary>
    [JsonPropertyName("bound_to")]
    public string BoundTo { get; set; } = string.Empty;

    /// <summary>参数 (sprite_prefix / loops / direction 等)</summary>
    [JsonPropertyName("params")]
    public Dictionary<string, object> Params { get; set; } = new();
}

/// <summary>
/// 异步守门 · 待拼接 / 待法术 / 待掉血 · 沿 RenderingOrder.cs L289-303
/// 任一为 false → 客户端等待收口
/// </summary>
public sealed class AsyncGates
{
    /// <summary>待拼接特效完成</summary>
    [JsonPropertyName("待拼接特效完成")]
    public bool WaitSpliceEffectComplete { get; set; }

    /// <summary>待法术特效完成</summary>
    [JsonPropertyName("待法术特效完成")]
    public bool WaitLawEffectComplete { get; set; }

    /// <summary>待掉血完成</summary>
    [JsonPropertyName("待掉血完成")]
    public bool WaitBloodFlowNil { get; set; }

    /// <summary>延时等待秒</summary>
    [JsonPropertyName("延时等待秒")]
    public int DelayWaitSeconds { get; set; }

    /// <summary>超时秒 · 5 兜底</summary>
    [JsonPropertyName("超时秒")]
    public double TimeoutSec { get; set; } = 5.0;

    /// <summary>死亡击飞秒 · 0.5 · 沿七段书 L290</summary>
    [JsonPropertyName("死亡击飞秒")]
    public double DeathFlyDelaySec { get; set; } = 0.5;

    /// <summary>待击退完成 · (06-击退 + 07-死亡击飞 server 可等)</summary>
    [JsonPropertyName("待击退完成")]
    public bool WaitKnockbackComplete { get; set; }

    /// <summary>待施法动作完成 · (04-隔空位移 server 可等 · 其余 client 推进 done)</summary>
    [JsonPropertyName("待施法动作完成")]
    public bool WaitCasterAnimComplete { get; set; }

    /// <summary>待挨打动作完成 · (12-倒地击飞 等 · client done)</summary>
    [JsonPropertyName("待挨打动作完成")]
    public bool WaitTargetAnimComplete { get; set; }
}
