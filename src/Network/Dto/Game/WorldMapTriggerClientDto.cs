/*
 * Describes one world map interaction trigger for the client as a flat JSON object with snake_case
 * keys. Its location comes in three forms held side by side: a point center with a radius, an
 * axis-aligned rectangle, and a stand point with its own interaction radius. All of these are
 * floats in logical pixels. Flags say whether the trigger has fired, whether it is active and
 * whether a ground marker should be drawn.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 当前角色所在地图内，一个应被显示/判定的大世界交互 trigger。
/// </summary>
public sealed class WorldMapTriggerClientDto
{
    [JsonPropertyName("map_id")]
    public int MapId { get; set; }

    /// <summary>
    /// 全局唯一 trigger ID。
    /// </summary>
    [JsonPropertyName("trigger_id")]
    public string TriggerId { get; set; } = string.Empty;

    /// <summary>
    /// trigger 类型。
    /// </summary>
    [JsonPropertyName("kind")]
    public string Kind { get; set; } = string.Empty;

    /// <summary>
    /// This defaults to false, while Active defaults to true, so a newly built trigger is active
    /// but not yet triggered.
    /// </summary>
    [JsonPropertyName("triggered")]
    public bool Triggered { get; set; }

    [JsonPropertyName("title_zh")]
    public string TitleZh { get; set; } = string.Empty;

    [JsonPropertyName("tooltip_zh")]
    public string TooltipZh { get; set; } = string.Empty;

    /// <summary>
    /// 是否由 Client 显示地面标记。
    /// </summary>
    [JsonPropertyName("show_ground_marker")]
    public bool ShowGroundMarker { get; set; }

    /// <summary>
    /// point marker 中心点，逻辑像素。
    /// </summary>
    [JsonPropertyName("x")]
    public float X { get; set; }

    [JsonPropertyName("y")]
    public float Y { get; set; }

    /// <summary>
    /// point marker 半径，逻辑像素。
    /// </summary>
    [JsonPropertyName("radius_px")]
    public float RadiusPx { get; set; }

    /// <summary>
    /// 轴对齐边界矩形，逻辑像素。
    /// </summary>
    [JsonPropertyName("rect_x")]
    public float RectX { get; set; }

    /// <summary>
    /// The rectangle is stored as four separate float keys rather than a nested object, alongside
    /// the point center and radius.
    /// </summary>
    [JsonPropertyName("rect_y")]
    public float RectY { get; set; }

    [JsonPropertyName("rect_w")]
    public float RectW { get; set; }

    [JsonPropertyName("rect_h")]
    public float RectH { get; set; }

    /// <summary>
    /// 是否已解锁/可交互。
    /// </summary>
    [JsonPropertyName("active")]
    public bool Active { get; set; } = true;

    /// <summary>点击交互站位中心点（逻辑像素）。</summary>
    [JsonPropertyName("stand_x")]
    public float StandX { get; set; }

    /// <summary>
    /// This pairs with StandX to give the click stand point, which is separate from the marker
    /// center held in X and Y.
    /// </summary>
    [JsonPropertyName("stand_y")]
    public float StandY { get; set; }

    /// <summary>
    /// 点击交互近身半径，逻辑像素。
    /// </summary>
    [JsonPropertyName("interact_radius_px")]
    public float InteractRadiusPx { get; set; }
}
