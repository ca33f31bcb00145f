/*
 * Holds the render hints sent to the client for a skill: a list of splice entries, an overall
 * render order and a background state. Each splice entry gives an effect, its asset path, a
 * relative offset, an optional delay and frame rate, a coordinate anchor and a layer. SpellPath
 * lives only in memory, because JsonIgnore keeps it out of both written and read JSON.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Skill;

/// <summary>技能客户端渲染提示。</summary>
public class SkillClientHint
{
    /// <summary>客户端渲染提示：拼接段 + 整体感渲染 + 背景状态。</summary>
    [JsonPropertyName("拼接段")]
    public List<SpliceEntry>? Splices { get; set; }

    [JsonPropertyName("整体感渲染")]
    public SkillRenderOrder? RenderOrder { get; set; }

    [JsonPropertyName("背景状态")]
    public string? BackgroundState { get; set; }
    
    /// <summary>施法资源路径，JSON 不输出此字段。</summary>
    [JsonIgnore]
    public string? SpellPath { get; set; }
}

/// <summary>拼接段条目。</summary>
public sealed class SpliceEntry
{
    /// <summary>特效名。</summary>
    [JsonPropertyName("特效")]
    public string EffectName { get; set; } = string.Empty;

    /// <summary>相对资源路径。</summary>
    [JsonPropertyName("asset_path")]
    public string AssetPath { get; set; } = string.Empty;

    /// <summary>相对偏移 X。</summary>
    [JsonPropertyName("x")]
    public int OffsetX { get; set; }

    /// <summary>相对偏移 Y。</summary>
    [JsonPropertyName("y")]
    public int OffsetY { get; set; }

    /// <summary>延迟（秒）。</summary>
    [JsonPropertyName("延迟")]
    public double? Delay { get; set; }

    /// <summary>
    /// Null means no frame rate was given, which the nullable type keeps distinct from zero.
    /// </summary>
    [JsonPropertyName("fps")]
    public float? Fps { get; set; }

    /// <summary>拼接段坐标锚。默认 <c>"target_camp_center"</c>。
    /// 无此字段 → 反序列化为默认值。</summary>
    [JsonPropertyName("坐标锚")]
    public string CoordinateAnchor { get; set; } = "target_camp_center";

    /// <summary>拼接段图层。默认 <c>"above_target"</c>。
    /// 无此字段 → 反序列化为默认值。</summary>
    [JsonPropertyName("图层")]
    public string ZLayer { get; set; } = "above_target";
}
