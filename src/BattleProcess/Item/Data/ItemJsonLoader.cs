/*
 * Fills ItemRegistry from every *.json file directly inside one directory and returns the number
 * of items registered. A guard keyed by loader name and directory makes a repeat call return the
 * recorded count without rereading files.
 */
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Item.Data;

/// <summary>
/// Scans an items directory · loads each *.json into ItemRegistry.
///
/// Synchronous · no Task/async.
/// </summary>
public static class ItemJsonLoader
{
    public static int LoadFromDirectory(string itemsDir)
    {
        if (string.IsNullOrEmpty(itemsDir)) return 0;
        // Returns 0 without touching the guard, so the directory still loads on a later call once
        // it exists.
        if (!Directory.Exists(itemsDir)) return 0;

        // Idempotent re-load guard
        int cached = Lordemex.SharedLogic.BattleProcess.Data.LoaderGuard.TryGetCachedCount("ItemJsonLoader", itemsDir);
        if (cached >= 0) return cached;

        int loaded = 0;
        // Files yielding null or an empty id are skipped silently and not counted; a repeated id
        // overwrites the registry entry yet is counted again.
        foreach (var file in Directory.EnumerateFiles(itemsDir, "*.json"))
        {
            try
            {
                var json = File.ReadAllText(file);
                var item = JsonSerializer.Deserialize<ItemJson>(json);
                if (item == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(item.Id))
                {
                    continue;
                }
                ItemRegistry.Register(item);
                loaded++;
            }
            catch (JsonException ex)
            {
                // Single-file malformed entity — log & continue rather than abort the whole load.
                BattleLog.Warn($"[ItemJsonLoader·LOAD-FAIL] file={file} · line={ex.LineNumber} col={ex.BytePositionInLine}", ex);
            }
        }

        // Not reached if a non-JSON exception, such as a read failure, escapes the loop; the
        // directory then stays unmarked.
        Lordemex.SharedLogic.BattleProcess.Data.LoaderGuard.MarkLoaded("ItemJsonLoader", itemsDir, loaded);
        return loaded;
    }
}
