using System.Text.Json;

namespace Lordemex.SharedLogic.World;

/// <summary>Official per-layer collision indexed by scene and editor layer. cell&gt;0 means blocked.</summary>
public sealed class OfficialLayerCollision
{
    /// <summary>
    /// Keyed by scene and client layer, not the raw editor layer, so several editor layers can
    /// merge into one grid.
    /// </summary>
    private readonly Dictionary<(int Scene, int Layer), Grid> _grids = [];

    public sealed record Grid(int Cols, int Rows, byte[] Cells);

    /// <summary>
    /// Returns null when no grid was loaded for that scene and layer.
    /// </summary>
    public Grid? Get(int scene, int layer) => _grids.GetValueOrDefault((scene, layer));

    public static OfficialLayerCollision Load(string path) => LoadFromJson(File.ReadAllText(path));

    public static OfficialLayerCollision LoadFromJson(string json)
    {
        using var doc = JsonDocument.Parse(json);
        if (doc.RootElement.GetProperty("schema_version").GetInt32() != 1)
            throw new InvalidDataException("Unknown official layer collision schema");
        var world = new OfficialLayerCollision();
        foreach (var item in doc.RootElement.GetProperty("layers").EnumerateArray())
        {
            int scene = item.GetProperty("scene_id").GetInt32();
            int layer = item.GetProperty("layer").GetInt32();
            int cols = item.GetProperty("cols").GetInt32();
            int rows = item.GetProperty("rows").GetInt32();
            byte[] cells = Convert.FromBase64String(item.GetProperty("cells_b64").GetString()!);
            // Each grid must use the same 20-unit cell as the coordinate converter and hold
            // exactly one byte per cell, row count times column count.
            if (item.GetProperty("cell_size").GetInt32() != OfficialMapCoordinates.CellSize ||
                cols <= 0 || rows <= 0 || cells.Length != cols * rows)
            {
                throw new InvalidDataException($"Invalid official collision grid {scene}/{layer}");
            }

            // The official map kernel stores 95 surface layers, then ten 10-block
            // underground floors. Its editor layer is much larger: 95 + 10 * level.
            int clientLayer = layer < 95 ? layer : 95 + (layer - 95) / 10;
            // A second entry for an existing key must have the same size. It only fills cells that
            // are still open, so a blocked cell is never cleared.
            if (world._grids.TryGetValue((scene, clientLayer), out var existing))
            {
                if (existing.Cols != cols || existing.Rows != rows)
                    throw new InvalidDataException($"Official layer size mismatch {scene}/{layer}");
                // Several editor layers can map to one client layer. Keep
                // existing blocked cells and fill cells that are still open.
                for (int i = 0; i < cells.Length; i++)
                    if (existing.Cells[i] == 0) existing.Cells[i] = cells[i];
                continue;
            }
            // The grid keeps this byte array, and later merges write into it in place.
            world._grids.Add((scene, clientLayer), new Grid(cols, rows, cells));
        }
        return world;
    }
}
