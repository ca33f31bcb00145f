namespace Lordemex.SharedLogic.BattleProcess.Item;

/// <summary>
/// Item JSON registry · keyed by Id.
///
/// Lookup is synchronous, returns null on missing id.
///
/// Registry is static (process-level singleton). Use Clear() in tests.
/// </summary>
public static class ItemRegistry
{
    /// <summary>
    /// A plain Dictionary with no locking, so concurrent Register or Clear calls need outside
    /// synchronization. Ids are compared case-sensitively.
    /// </summary>
    private static readonly Dictionary<string, ItemJson> _items = new();

    /// <summary>Register one item · overwrites if already present.</summary>
    public static void Register(ItemJson item)
    {
        // A null item or an empty id is ignored without an error. A repeated id replaces the
        // earlier item, so the last one registered wins.
        if (item == null || string.IsNullOrEmpty(item.Id)) return;
        _items[item.Id] = item;
    }

    /// <summary>Lookup by id · null if not found. Use Has() to validate first.</summary>
    public static ItemJson? Get(string itemId)
    {
        if (string.IsNullOrEmpty(itemId)) return null;
        // Returns the same stored instance, so changes made by the caller show up in the registry.
        return _items.TryGetValue(itemId, out var it) ? it : null;
    }

    /// <summary>True if item is registered.</summary>
    public static bool Has(string itemId) => Get(itemId) != null;

    /// <summary>Clear all registered items · for tests.</summary>
    public static void Clear() => _items.Clear();

    /// <summary>Count of registered items.</summary>
    public static int Count => _items.Count;

    /// <summary>Iterate all registered items.</summary>
    public static IEnumerable<ItemJson> All() => _items.Values;
}
