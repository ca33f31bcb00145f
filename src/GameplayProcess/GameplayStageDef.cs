using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.GameplayProcess;

/// <summary>
/// 玩法蓝图中的一个阶段：按顺序执行的积木列表，next 指向下一阶段，loop_until_ring 为环链阶段的环数。
/// </summary>
public sealed class GameplayStageDef
{
    [JsonPropertyName("stage_id")]
    public string StageId { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("next")]
    public string? Next { get; set; }

    /// <summary>
    /// When this is null, the B8 card in StageCardCompiler falls back to 5 rings in concentrated
    /// mode and 10 otherwise.
    /// </summary>
    [JsonPropertyName("loop_until_ring")]
    public int? LoopUntilRing { get; set; }

    /// <summary>
    /// A stage with no blocks still gets a card, with the generic summary line.
    /// </summary>
    [JsonPropertyName("blocks")]
    public List<GameplayBlockDef> Blocks { get; set; } = [];

    /// <summary>未知字段保留（前向兼容）</summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? UnknownFields { get; set; }
}
