/*
 * Chooses where an incoming item lands on a page. The first choice is the lowest-index slot
 * holding the same item with room and equivalent instance data, then the lowest free index, and
 * otherwise -1. Instance data counts as equal when its JSON matches structurally, ignoring key
 * order.
 */
using System.Linq;
using System.Text.Json;

namespace Lordemex.SharedLogic.Character;

/// <summary>
/// 公共叠加落位规则（docs/logic/item-stack-rules.md）。
/// AUTO 落位：先寻可并入同物品且未达上限的格；否则首选空格，页内无空格返回 -1。
/// </summary>
public static class StackPlacement
{
    /// <summary>
    /// 物品实例属性语义等价：JSON 键序无关的结构相等。
    /// null/"" 视为无属性；空串与 null 相等。
    /// </summary>
    public static bool InstanceEqual(string? a, string? b)
    {
        string sa = a ?? "", sb = b ?? "";
        if (sa == sb) return true;
        // If one side is empty and the other is not, they can never match; this check also keeps
        // empty strings away from the parser.
        if (sa.Length == 0 || sb.Length == 0) return false;
        // Unparseable text falls back to the string comparison, which is already known to be false
        // here, so malformed data only matches an identical string.
        try
        {
            using var da = JsonDocument.Parse(sa);
            using var db = JsonDocument.Parse(sb);
            return DeepEqual(da.RootElement, db.RootElement);
        }
        catch { return sa == sb; }
    }

    private static bool DeepEqual(JsonElement x, JsonElement y)
    {
        if (x.ValueKind != y.ValueKind) return false;
        switch (x.ValueKind)
        {
            case JsonValueKind.Object:
                int n = 0;
                foreach (var p in x.EnumerateObject())
                {
                    n++;
                    if (!y.TryGetProperty(p.Name, out var yv) || !DeepEqual(p.Value, yv)) return false;
                }
                // Counting y's properties catches extra keys in y that the loop above never
                // visits.
                return n == y.EnumerateObject().Count();
            case JsonValueKind.Array:
                var xa = x.EnumerateArray().ToList();
                var ya = y.EnumerateArray().ToList();
                if (xa.Count != ya.Count) return false;
                for (int i = 0; i < xa.Count; i++)
                    if (!DeepEqual(xa[i], ya[i])) return false;
                return true;
            case JsonValueKind.String:
                return x.GetString() == y.GetString();
            case JsonValueKind.Number:
                // Numbers are compared as decimals so 1.0 equals 1; values outside decimal's range
                // fall back to comparing raw text.
                return x.TryGetDecimal(out var dx) && y.TryGetDecimal(out var dy)
                    ? dx == dy : x.GetRawText() == y.GetRawText();
            default:
                return true; // true/false/null
        }
    }

    public readonly record struct Occupied(int Index, int ItemId, int Count, string? Inst);

    /// <summary>
    /// 叠加落位：优先并入可叠加同物品格；否则首位空格。页满返回 -1（无效果）。
    /// 实例属性不同的同物品格不并入。
    /// </summary>
    public static int FindAutoTarget(IEnumerable<Occupied> occupied, int pageSize,
        int srcItemId, string? srcInst, int stackLimit)
    {
        var list = occupied.OrderBy(o => o.Index).ToList();
        foreach (var o in list)
            if (o.ItemId == srcItemId && o.Count < stackLimit && InstanceEqual(o.Inst, srcInst))
                return o.Index;
        var used = new HashSet<int>(list.Select(o => o.Index));
        // Occupied indexes at or beyond pageSize never block a free slot; e.g. occupied 0, 1, 3
        // with pageSize 5 gives 2.
        for (int i = 0; i < pageSize; i++)
            if (!used.Contains(i)) return i;
        return -1;
    }
}
