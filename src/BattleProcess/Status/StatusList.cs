using System.Collections;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Status;

/// <summary>
/// 狀態集合，使用 JsonConverter 自定義序列化。
/// 對外只讀：外部可安全枚舉/查詢，不能 Mutate。
/// </summary>
[JsonConverter(typeof(StatusListJsonConverter))]
public sealed class StatusList : IReadOnlyList<StatusEffect>
{
    /// <summary>
    /// Outside the assembly this list can only be read; all changes go through the internal members
    /// below.
    /// </summary>
    private readonly List<StatusEffect> _items;

    /// <summary>建立空的狀態集合。</summary>
    public StatusList() => _items = new();

    // 供同程序內模塊建立和操作。
    // 序列化邊界：JSON (de)serialization 只走 StatusListJsonConverter。
    internal StatusList(List<StatusEffect> items) =>
        _items = items ?? new();

    // IReadOnlyList<StatusEffect> 實現
    public StatusEffect this[int index] => _items[index];
    public int Count => _items.Count;
    /// <summary>
    /// Enumerates the live backing list. Changing the list during enumeration throws
    /// InvalidOperationException.
    /// </summary>
    public IEnumerator<StatusEffect> GetEnumerator() => _items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

    /// <summary>返回第一個滿足條件的 StatusEffect，找不到返回 null。</summary>
    public StatusEffect? Find(Predicate<StatusEffect> match) => _items.Find(match);

    /// <summary>判斷是否存在任意滿足條件的 StatusEffect。</summary>
    public bool Exists(Predicate<StatusEffect> match) => _items.Exists(match);

    /// <summary>返回值在_items中的索引，找不到返回 -1。</summary>
    public int IndexOf(StatusEffect item) => _items.IndexOf(item);

    /// <summary>將 StatusEffect 轉換為自定義型別，返回新的 List（對應 _items.ConvertAll 語義）。</summary>
    public List<TOutput> ConvertAll<TOutput>(Converter<StatusEffect, TOutput> converter) =>
        _items.ConvertAll(converter);

    /// <summary>以 predicate 建立新的元素引用 List（對應 _items.FindAll 語義）。</summary>
    public List<StatusEffect> FindAll(Predicate<StatusEffect> match) => _items.FindAll(match);

    /// <summary>判斷所有元素是否滿足條件（對應 _items.TrueForAll 語義）。</summary>
    public bool TrueForAll(Predicate<StatusEffect> match) => _items.TrueForAll(match);

    // 內部可變操作
    internal void Add(StatusEffect s) => _items.Add(s);
    /// <summary>
    /// Removes only the first reference-equal match, since StatusEffect is a class without its own
    /// equality.
    /// </summary>
    internal bool Remove(StatusEffect s) => _items.Remove(s);
    internal void RemoveAt(int index) => _items.RemoveAt(index);
    internal void Clear() => _items.Clear();
    /// <summary>
    /// Exposes the mutable backing list itself, so writes through it change this collection.
    /// </summary>
    internal List<StatusEffect> Backing => _items;
}

/// <summary>
/// StatusList 的 JSON 序列化轉換器：讀取 → 建 StatusList，寫入 → 寫裸陣列。
/// 讓 JSON 輸出與 List<StatusEffect> 完全相容。
/// </summary>
internal sealed class StatusListJsonConverter : JsonConverter<StatusList>
{
    public override StatusList Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A JSON null becomes an empty StatusList instead of null.
        var items = JsonSerializer.Deserialize<List<StatusEffect>>(ref reader, options) ?? new();
        return new StatusList(items);
    }

    public override void Write(Utf8JsonWriter writer, StatusList value, JsonSerializerOptions options)
    {
        // Writes the backing list as a plain array, so the JSON is the same as for
        // List<StatusEffect>.
        JsonSerializer.Serialize(writer, value.Backing, options);
    }
}
