/*
 * Defines the editor-saved spatial settings of an event page, checks them with
 * EventSpace.Validate, and turns them into a resolved position with EventSpace.Enter. Validate
 * appends one ValidationIssue per broken rule to the caller's list, each with a path under the
 * given prefix, and does not stop at the first failure. Enter starts from the current resolved
 * space and applies the page's position operations in order to its X and Y. It then copies the
 * page's collision and opacity values and keeps the rest of the current record.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

public sealed class EventSpaceSettings
{
    /// <summary>
    /// JsonRequired makes deserialization fail when the key is absent, and Validate further accepts
    /// only the value world.
    /// </summary>
    [JsonPropertyName("coordinate_unit")] [JsonRequired] public string CoordinateUnit { get; set; } = "";

    /// <summary>
    /// Must be above 0 when CoordinateFrame is null, and exactly 0 when CoordinateFrame is
    /// current_scene.
    /// </summary>
    [JsonPropertyName("coordinate_scene_id")] [JsonRequired] public int CoordinateSceneId { get; set; }

    [JsonPropertyName("coordinate_frame")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? CoordinateFrame { get; set; }

    [JsonPropertyName("priority_type")] [JsonRequired] public int PriorityType { get; set; }

    [JsonPropertyName("through")] [JsonRequired] public bool Through { get; set; }

    [JsonPropertyName("touch_half_extent_world")]
    public double? TouchHalfExtentWorld { get; set; }

    [JsonPropertyName("has_character")] public bool? HasCharacter { get; set; }

    [JsonPropertyName("tile_id")] public int? TileId { get; set; }

    [JsonPropertyName("direction_fix")] public bool? DirectionFix { get; set; }

    [JsonPropertyName("move_speed")] public int? MoveSpeed { get; set; }

    [JsonPropertyName("heading")] public int? Heading { get; set; }

    [JsonPropertyName("heading_random")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool HeadingRandom { get; set; }

    [JsonPropertyName("opacity")] public int? Opacity { get; set; }

    [JsonPropertyName("minimap_transfer")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool MinimapTransfer { get; set; }

    [JsonPropertyName("position_ops")]
    [JsonRequired]
    public List<EventPositionOperation> PositionOps { get; set; } = new();

    /// <summary>
    /// Collects any JSON keys not mapped to a property above, and Validate reports a non-empty
    /// dictionary as an issue on the space path.
    /// </summary>
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

/// <summary>编辑器保存的生命周期坐标操作；绝对位置必须显式写为set，禁止用offset从任意低层状态猜绝对真相。</summary>
public sealed class EventPositionOperation
{
    [JsonPropertyName("op")] [JsonRequired] public string Operation { get; set; } = "";

    [JsonPropertyName("x")] [JsonRequired] public double X { get; set; }

    [JsonPropertyName("y")] [JsonRequired] public double Y { get; set; }

    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

public sealed record EventWorldPosition
{
    [JsonPropertyName("x")] [JsonRequired] public required double X { get; init; }

    [JsonPropertyName("y")] [JsonRequired] public required double Y { get; init; }

    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; init; }
}

public sealed record ResolvedEventSpace
{
    /// <summary>
    /// When a record is built without these values it gets unit world, priority NormalPriority and
    /// opacity 255 from their initializers.
    /// </summary>
    [JsonPropertyName("coordinate_unit")] public string CoordinateUnit { get; init; } = "world";

    [JsonPropertyName("coordinate_scene_id")]
    public int CoordinateSceneId { get; init; }

    [JsonPropertyName("x")] public double X { get; init; }

    [JsonPropertyName("y")] public double Y { get; init; }

    [JsonPropertyName("priority_type")] public int PriorityType { get; init; } = EventSpace.NormalPriority;

    [JsonPropertyName("through")] public bool Through { get; init; }

    [JsonPropertyName("opacity")] public double Opacity { get; init; } = 255;

    [JsonPropertyName("heading")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? Heading { get; init; }

    [JsonPropertyName("transparent")] public bool? Transparent { get; init; }

    [JsonPropertyName("command_id")]
    public long CommandId { get; init; }

    /// <summary>声明所在流程帧。</summary>
    [JsonPropertyName("frame")] public long Frame { get; init; }
}

public static class EventSpace
{
    /// <summary>
    /// Default PriorityType of a resolved space, inside the 0..2 range that Validate allows for
    /// page settings.
    /// </summary>
    public const int NormalPriority = 1;

    public static void Validate(EventSpaceSettings space, string path, List<ValidationIssue> issues)
    {
        if (space.CoordinateUnit != "world")
            issues.Add(new ValidationIssue { Path = path + "/coordinate_unit", Message = "空间单位须显式world" });
        // With frame current_scene the scene id must be 0; otherwise the frame must be null and
        // the id above 0. For example, frame null with id 3 passes, frame current_scene with id 3
        // fails, and any other frame string fails whatever the id.
        if (space.CoordinateFrame is "current_scene" ? space.CoordinateSceneId != 0 : space.CoordinateFrame is not null || space.CoordinateSceneId <= 0)
            issues.Add(new ValidationIssue { Path = path + "/coordinate_scene_id", Message = "须绑定目标场景，或显式current_scene且scene_id为0" });
        if (space.PriorityType is < 0 or > 2)
            issues.Add(new ValidationIssue
            {
                Path = path + "/priority_type", Message = "源碰撞层须为0..2，与选页priority无关"
            });
        // Accepts 1 to 4 and 6 to 9, so 0, 5 and anything above 9 are reported; a null heading
        // skips the check.
        if (space.Heading is not null and not (>= 1 and <= 4 or >= 6 and <= 9))
            issues.Add(new ValidationIssue { Path = path + "/heading", Message = "权威朝向须为源八方向" });
        if (space.HeadingRandom && space.Heading is not null)
            issues.Add(new ValidationIssue { Path = path + "/heading_random", Message = "随机朝向不能同时声明固定朝向" });
        if (space.Extra is { Count: > 0 }) issues.Add(new ValidationIssue { Path = path, Message = "空间含未登记字段" });
        if (space.Opacity is not null and not (>= 0 and <= 255))
            issues.Add(new ValidationIssue { Path = path + "/opacity", Message = "页面透明度须为0..255" });
        if (space.PositionOps == null)
            issues.Add(new ValidationIssue { Path = path + "/position_ops", Message = "须显式位置操作列表，无操作用空数组" });
        else
            for (var opIndex = 0; opIndex < space.PositionOps.Count; ++opIndex)
            {
                var op = space.PositionOps[opIndex];
                // Adds one issue per failing entry, addressed by its index, so the third entry is
                // reported at position_ops/2. A null entry, an op other than set or offset, NaN or
                // infinity in either coordinate, or leftover keys all count as failing.
                if (op == null || op.Operation is not ("set" or "offset") || !double.IsFinite(op.X) ||
                    !double.IsFinite(op.Y) || op.Extra is { Count: > 0 })
                {
                    issues.Add(new ValidationIssue
                    {
                        Path = path + "/position_ops/" + opIndex,
                        Message = "须为有限世界坐标的set或offset操作，不能含未登记字段"
                    });
                }
            }
    }

    /// <summary>从当前空间与显式lifecycle派生页面空间。</summary>
    public static ResolvedEventSpace Enter(ResolvedEventSpace current, EventPage? page)
    {
        // Without a page the position and all other values stay as they are, and only Through
        // becomes true.
        if (page == null) return current with { Through = true };

        var space = page.Space;
        var x = current.X;
        var y = current.Y;
        // Operations apply in list order: set replaces the running position, and any other op adds
        // to it. Starting from (10, 5), offset(2, 1) then set(0, 0) then offset(3, 4) ends at (3,
        // 4). A null list would throw a NullReferenceException here.
        foreach (var operation in space.PositionOps)
        {
            if (operation.Operation == "set")
            {
                x = operation.X;
                y = operation.Y;
            }
            else
            {
                x += operation.X;
                y += operation.Y;
            }
        }

        // Heading, unit, scene id, command id and frame carry over from current unchanged, and
        // opacity keeps the current value when the page gives none.
        return current with
            { X = x, Y = y, PriorityType = space.PriorityType, Through = space.Through, Opacity = space.Opacity ?? current.Opacity };
    }
}
