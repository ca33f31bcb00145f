using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Data;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Config;

/// <summary>
/// ATB 增量折算配置 POCO。
/// 对应 data/json/global/battle_atb_config.json 字段：
/// "base_floor" 5~500(默认 30d)/"curve_span" 0~1000(默认 140d)。
/// </summary>
public sealed class BattleAtbConfig
{
    /// <summary>base_floor 默认值。</summary>
    public const double DefaultBaseFloor = 30d;

    /// <summary>curve_span 默认值。</summary>
    public const double DefaultCurveSpan = 140d;

    /// <summary>
    /// JSON 自文档注释。
    /// </summary>
    [JsonPropertyName("_comment")] public string? Comment { get; set; }

    /// <summary>
    /// schema 版号【 默认 1.0 】。
    /// </summary>
    [JsonPropertyName("_schema_version")] public string SchemaVersion { get; set; } = "1.0";

    /// <summary>
    /// base_floor 5~500（默认 30d） · 面板速度为 0 时的折算地板。
    /// </summary>
    [JsonPropertyName("base_floor")] public double BaseFloor { get; set; } = DefaultBaseFloor;

    /// <summary>
    /// curve_span 0~1000(默认 140d) · 折算曲线跨度 : rate = base_floor + curve_span·n/(n+A)。
    /// </summary>
    [JsonPropertyName("curve_span")] public double CurveSpan { get; set; } = DefaultCurveSpan;
}
