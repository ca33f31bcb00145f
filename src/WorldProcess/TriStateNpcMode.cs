using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.WorldProcess;

/// <summary>场景 NPC 三态交互：待机（读 idleText）/ 任务（挂接任务链派发）/ 引导（消耗标签或完成开关后再播放）。</summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum TriStateNpcMode
{
    /// <summary>
    /// Serialized by name, so renaming a member breaks scene data that is already stored.
    /// </summary>
    Idle = 0,
    Quest = 1,
    Conditional = 2
}
