    /*
     * JSON-mapped settings for a flow: a scope binding made of a kind and a selector, and an
     * admission policy made of a repeat policy and a concurrency key.
     */
    using System.Text.Json.Serialization;
    namespace Lordemex.SharedLogic.ContentProcess;
    public sealed class FlowScopeBinding { [JsonPropertyName("kind")] public string Kind { get; set; } = ""; [JsonPropertyName("selector")] public string Selector { get; set; } = ""; }
    public sealed class FlowAdmissionPolicy { [JsonPropertyName("repeat_policy")] public string RepeatPolicy { get; set; } = ""; [JsonPropertyName("concurrency_key")] public string ConcurrencyKey { get; set; } = ""; }
