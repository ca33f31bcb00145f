namespace Lordemex.SharedLogic.BattleProcess.Formation;

/// <summary>
/// Formation JSON registry · keyed by Id.
///
/// Lookup is synchronous, returns null on missing id.
///
/// Registry is static (process-level singleton). Use Clear() in tests.
/// </summary>
public static class FormationRegistry
{
    /// <summary>
    /// A plain Dictionary with no locking. Ids are case-sensitive and must match formation names
    /// exactly as FormationBuffCalc passes them.
    /// </summary>
    private static readonly Dictionary<string, FormationJson> _formations = new();

    /// <summary>Register one formation · overwrites if already present.</summary>
    public static void Register(FormationJson formation)
    {
        // A null formation or an empty id is ignored without an error. A duplicate id overwrites,
        // so the last one registered wins.
        if (formation == null || string.IsNullOrEmpty(formation.Id)) return;
        _formations[formation.Id] = formation;
    }

    /// <summary>Lookup by id · null if not found.</summary>
    public static FormationJson? Get(string formationId)
    {
        if (string.IsNullOrEmpty(formationId)) return null;
        // Returns the stored instance itself, not a copy.
        return _formations.TryGetValue(formationId, out var f) ? f : null;
    }

    /// <summary>True if formation is registered.</summary>
    public static bool Has(string formationId) => Get(formationId) != null;

    /// <summary>Clear all registered formations · for tests.</summary>
    public static void Clear() => _formations.Clear();

    /// <summary>Count of registered formations.</summary>
    public static int Count => _formations.Count;

    /// <summary>Iterate all registered formations.</summary>
    public static IEnumerable<FormationJson> All() => _formations.Values;
}
