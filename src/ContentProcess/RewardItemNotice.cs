using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>奖励授予过程产生的具体物品通知元数据。</summary>
public sealed class RewardItemNotice
{
    [System.Text.Json.Serialization.JsonPropertyName("item_id")]
    public int ItemId { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("count")]
    public int Count { get; set; }

    /// <summary>
    /// Uid and instance data are left out of written JSON when null. Item id, count and both flags
    /// are always written, even when zero or false.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("uid")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public long? Uid { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("instance_data")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public JsonElement? InstanceData { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("log")]
    public bool Log { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("tip")]
    public bool Tip { get; set; }
}
