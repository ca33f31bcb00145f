using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>受控演员选择器：self / player / binding(binding_id) / actor(actor_ref)。</summary>
public sealed class EventMotionTarget
{
    /// <summary>
    /// The selector that is not used stays null. WhenWritingNull keeps it out of serialized output.
    /// </summary>
    [JsonPropertyName("kind")] public string Kind { get; set; } = "";
    [JsonPropertyName("actor_ref"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? ActorRef { get; set; }
    [JsonPropertyName("binding_id"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? BindingId { get; set; }
}

/// <summary>路线中的一条移动命令；op 之外的字段按 op 不同而不同，原样保留在 Fields 中。</summary>
public sealed class EventMotionCommand
{
    [JsonPropertyName("op")] public string Operation { get; set; } = "";
    /// <summary>
    /// Every property other than op lands here, so op-specific fields round-trip without a class
    /// per op.
    /// </summary>
    [JsonExtensionData] public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>world.npc_state 视图：NPC 的名称、朝向、外观与动作。</summary>
public sealed class NpcStateView
{
    [JsonPropertyName("op")] public string Operation { get; set; } = "";
    [JsonPropertyName("name")] public string? Name { get; set; }
    [JsonPropertyName("title")] public string? Title { get; set; }
    /// <summary>
    /// This defaults to true, so a document that omits visible shows the NPC.
    /// </summary>
    [JsonPropertyName("visible")] public bool Visible { get; set; } = true;
    [JsonPropertyName("direction")] public int? Direction { get; set; }
    [JsonPropertyName("heading")] public int? Heading { get; set; }
    [JsonPropertyName("heading_random")] public bool HeadingRandom { get; set; }
    [JsonPropertyName("model")] public string? Model { get; set; }
    [JsonPropertyName("head_effect")] public ContentHeadEffect? HeadEffect { get; set; }
    [JsonPropertyName("action")] public string? Action { get; set; }
    [JsonPropertyName("action_frame_count")] public int? ActionFrameCount { get; set; }
    [JsonPropertyName("action_frame_rate")] public int? ActionFrameRate { get; set; }
    [JsonPropertyName("appearance_ref")] public ValueExpr? AppearanceRef { get; set; }
    [JsonPropertyName("appearance_mode")] public string? AppearanceMode { get; set; }
    [JsonPropertyName("hue")] public int? Hue { get; set; }
    /// <summary>
    /// Properties not mapped above are kept here instead of being dropped.
    /// </summary>
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>调度间隔：{value, unit:"seconds"}。</summary>
public sealed class ScheduleDuration
{
    [JsonPropertyName("value")] public long Value { get; set; }
    [JsonPropertyName("unit")] public string Unit { get; set; } = "";
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>调度截止时刻：{value, unit:"unix_seconds"}。</summary>
public sealed class ScheduleInstant
{
    /// <summary>
    /// A long holds unix seconds beyond the int range.
    /// </summary>
    [JsonPropertyName("value")] public long Value { get; set; }
    [JsonPropertyName("unit")] public string Unit { get; set; } = "";
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>战斗事件页：在 battle/round/moment 跨度内满足条件时进入 flow_ref 的 battle.page 入口。</summary>
public sealed class BattleEventPage
{
    [JsonPropertyName("id")] public string Id { get; set; } = "";
    [JsonPropertyName("flow_ref")] public string FlowRef { get; set; } = "";
    [JsonPropertyName("span")] public string Span { get; set; } = "";
    [JsonPropertyName("condition")] public BattleEventCondition? Condition { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }

    public sealed class BattleEventCondition
    {
        [JsonPropertyName("standard")] public Predicate? Standard { get; set; }
        /// <summary>
        /// Standard and Custom are both optional, and nothing in this class requires either one.
        /// </summary>
        [JsonPropertyName("custom")] public CustomCondition? Custom { get; set; }
        [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
    }

    public sealed class CustomCondition
    {
        [JsonPropertyName("mode")] public string Mode { get; set; } = "";
        [JsonPropertyName("predicate")] public Predicate? Predicate { get; set; }
        [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
    }
}
