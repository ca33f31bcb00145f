/*
 * A serializable skill record: the JsonPropertyName attributes fix the JSON keys, and Source keeps
 * its default when the key is absent.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Entities;

public class SkillInstance
{
    [JsonPropertyName("skill_id")]
    public int SkillId { get; set; }

    [JsonPropertyName("名称")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("等级")]
    public int Level { get; set; }

    [JsonPropertyName("来源")]
    public string Source { get; set; } = "天生";
}
