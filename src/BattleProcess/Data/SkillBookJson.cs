using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Data;

/// <summary>
/// 技能书数据 JSON 表 POCO · 对应 <c>data/json/skills/skill.json</c> 的一条记录。
/// JSON 字段缺失时取 record 缺省值(SourceLine=0 / Source="千界")。
/// </summary>
public record SkillBookJson
{
    /// <summary>
    /// Required: a record without 名称 fails deserialization instead of getting a default.
    /// </summary>
    [JsonPropertyName("名称")]
    public required string Name { get; init; }

    /// <summary>
    /// 技能类别 · 可多值 · 缺省为空列表。
    /// </summary>
    [JsonPropertyName("类别")]
    public List<string> Categories { get; init; } = [];

    /// <summary>技能类型(字符串)。</summary>
    [JsonPropertyName("类型")]
    public string SkillType { get; init; } = string.Empty;

    /// <summary>吸附概率 · 缺省 0。</summary>
    [JsonPropertyName("吸附概率")]
    public int AbsorbProbability { get; init; }

    /// <summary>来源行号 · JSON 字段缺失时为 0。</summary>
    [JsonPropertyName("_source_line")]
    public int SourceLine { get; init; }

    /// <summary>数据来源 · JSON 字段缺失时为 "千界"。</summary>
    [JsonPropertyName("_source")]
    public string Source { get; init; } = "千界";
}
