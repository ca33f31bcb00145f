/*
 * Reads a world-space point in a target scene from JSON and rejects it unless every field is
 * present, meaningful and registered.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

public sealed record ContentCoordinate
{
    [JsonPropertyName("coordinate_unit")][JsonRequired] public string CoordinateUnit { get; init; } = "";
    [JsonPropertyName("coordinate_scene_id")][JsonRequired] public int CoordinateSceneId { get; init; }
    [JsonPropertyName("x")][JsonRequired] public double X { get; init; }
    [JsonPropertyName("y")][JsonRequired] public double Y { get; init; }
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; init; }

    /// <summary>
    /// Deserialization throws JsonException when any JsonRequired field is missing, and that
    /// message becomes the error. Later checks run in order and report only the first failure: unit
    /// exactly "world", scene id above zero, finite X and Y (NaN or infinity fail), then no unknown
    /// fields, which JsonExtensionData collects into Extra. The coordinate output may still be set
    /// when false is returned.
    /// </summary>
    public static bool TryRead(JsonElement value, out ContentCoordinate? coordinate, out string? error)
    {
        coordinate = null;
        error = null;
        if (value.ValueKind != JsonValueKind.Object)
        {
            error = "Coordinate须为对象";
            return false;
        }
        try
        {
            coordinate = JsonSerializer.Deserialize<ContentCoordinate>(value.GetRawText());
        }
        catch (JsonException exception)
        {
            error = exception.Message;
            return false;
        }
        error = coordinate?.CoordinateUnit != "world"
            ? "Coordinate单位须显式world"
            : coordinate.CoordinateSceneId <= 0
                ? "Coordinate须显式目标场景frame"
                : !double.IsFinite(coordinate.X) || !double.IsFinite(coordinate.Y)
                    ? "Coordinate须为有限世界坐标"
                    : coordinate.Extra is { Count: > 0 }
                        ? "Coordinate含未登记字段"
            : null;
        return error == null;
    }
}
