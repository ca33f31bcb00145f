/*
 * Fills FormationRegistry from every *.json file directly inside one directory and returns how
 * many formations it registered. A loader guard keyed by loader name and directory makes a repeat
 * call return the recorded count without reading the files again.
 */
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Formation.Data;

/// <summary>
/// Scans a formations directory · loads each *.json into FormationRegistry.
///
/// Synchronous · no Task/async.
/// </summary>
public static class FormationJsonLoader
{
    public static int LoadFromDirectory(string formationsDir)
    {
        if (string.IsNullOrEmpty(formationsDir)) return 0;
        // An empty or missing directory returns 0 before the guard is consulted or marked, so a
        // later call made once the directory exists still loads it.
        if (!Directory.Exists(formationsDir)) return 0;

        // Idempotent re-load guard
        int cached = Lordemex.SharedLogic.BattleProcess.Data.LoaderGuard.TryGetCachedCount("FormationJsonLoader", formationsDir);
        if (cached >= 0) return cached;

        int loaded = 0;
        // Files that deserialize to null or have an empty id are neither counted nor logged. A
        // duplicate id overwrites the earlier registry entry but is counted again, so the result
        // can exceed FormationRegistry.Count.
        foreach (var file in Directory.EnumerateFiles(formationsDir, "*.json"))
        {
            try
            {
                var json = File.ReadAllText(file);
                var formation = JsonSerializer.Deserialize<FormationJson>(json);
                if (formation == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(formation.Id))
                {
                    continue;
                }
                FormationRegistry.Register(formation);
                loaded++;
            }
            catch (JsonException ex)
            {
                // Single-file malformed entity — log & continue rather than abort the whole load.
                BattleLog.Warn($"[FormationJsonLoader·LOAD-FAIL] file={file} · line={ex.LineNumber} col={ex.BytePositionInLine}", ex);
            }
        }

        // Reached only when no exception other than JsonException escaped; a file read error
        // propagates and leaves the directory unmarked.
        Lordemex.SharedLogic.BattleProcess.Data.LoaderGuard.MarkLoaded("FormationJsonLoader", formationsDir, loaded);
        return loaded;
    }
}
