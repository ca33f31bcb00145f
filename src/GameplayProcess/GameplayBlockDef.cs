/*
 * Holds one gameplay block definition read from JSON and gives loose, typed access to its
 * settings. The block code can arrive under "type", "block" or "block_type", and
 * NormalizeBlockCode reduces it to a canonical form. Settings may sit in "params", "config" or any
 * unmatched top-level property. TryGetParam searches those places, and the Get readers build on
 * it: they convert numbers and strings loosely and return a fallback or an empty list instead of
 * throwing.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.GameplayProcess;

public sealed class GameplayBlockDef
{
    [JsonPropertyName("type")]
    public string Type { get; set; } = string.Empty;

    /// <summary>
    /// Write-only alias: the getter always returns null, and the setter fills Type only while Type
    /// is blank. So the first non-blank alias wins, and a "type" property read later still assigns
    /// Type directly.
    /// </summary>
    [JsonPropertyName("block")]
    public string? BlockAlias
    {
        get => null;
        set
        {
            if (!string.IsNullOrWhiteSpace(value) &&
                string.IsNullOrWhiteSpace(Type))
            {
                Type = value!;
            }
        }
    }

    /// <summary>
    /// Follows the same rule as BlockAlias: whichever alias is read first while Type is blank takes
    /// effect.
    /// </summary>
    [JsonPropertyName("block_type")]
    public string? BlockTypeAlias
    {
        get => null;
        set
        {
            if (!string.IsNullOrWhiteSpace(value) &&
                string.IsNullOrWhiteSpace(Type))
            {
                Type = value!;
            }
        }
    }

    [JsonPropertyName("summary_override_zh")]
    public string? SummaryOverrideZh { get; set; }

    [JsonPropertyName("params")]
    public Dictionary<string, JsonElement>? Params { get; set; }

    [JsonPropertyName("config")]
    public Dictionary<string, JsonElement>? Config { get; set; }

    /// <summary>
    /// Collects every top-level JSON property that has no matching member, and TryGetParam searches
    /// it last.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? ExtensionData { get; set; }

    public string NormalizedBlockType => NormalizeBlockCode(Type);

    /// <summary>
    /// Cuts at the first underscore unless it is the first character, then strips padding from B1
    /// to B20 codes: "b07_boss" becomes "b07", parses as 7 and returns "B7". "B25" and "X3_a" fall
    /// through to upper-casing and give "B25" and "X3". Blank input gives an empty string.
    /// </summary>
    public static string NormalizeBlockCode(string? rawType)
    {
        if (string.IsNullOrWhiteSpace(rawType))
        {
            return string.Empty;
        }

        var raw = rawType.Trim();
        var cut = raw.IndexOf('_');
        if (cut > 0)
        {
            raw = raw[..cut];
        }

        if (raw.StartsWith("B", StringComparison.OrdinalIgnoreCase) &&
            int.TryParse(raw[1..], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var blockNum) &&
            blockNum is >= 1 and <= 20)
        {
            return $"B{blockNum}";
        }

        return raw.ToUpperInvariant();
    }

    /// <summary>
    /// Params wins over Config, which wins over ExtensionData, so a key present in several returns
    /// the first one found. A blank key finds nothing.
    /// </summary>
    public bool TryGetParam(string key, out JsonElement element)
    {
        element = default;
        if (string.IsNullOrWhiteSpace(key))
        {
            return false;
        }

        if (TryFindInDict(Params, key, out element) ||
            TryFindInDict(Config, key, out element) ||
            TryFindInDict(ExtensionData, key, out element))
        {
            return true;
        }

        return false;
    }

    public int GetInt(string key, int fallback = 0)
    {
        if (!TryGetParam(key, out var el))
        {
            return fallback;
        }

        // TryGetInt32 fails for fractions and for values beyond int range, such as 2.5, and those
        // return fallback rather than being truncated.
        if (el.ValueKind == JsonValueKind.Number && el.TryGetInt32(out var n))
        {
            return n;
        }
        if (el.ValueKind == JsonValueKind.String &&
            int.TryParse(el.GetString(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var s))
        {
            return s;
        }

        return fallback;
    }

    public double GetDouble(string key, double fallback = 0)
    {
        if (!TryGetParam(key, out var el))
        {
            return fallback;
        }

        if (el.ValueKind == JsonValueKind.Number && el.TryGetDouble(out var n))
        {
            return n;
        }
        // NumberStyles.Any with the invariant culture accepts forms such as "1,000", read as 1000,
        // and exponents.
        if (el.ValueKind == JsonValueKind.String &&
            double.TryParse(el.GetString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var s))
        {
            return s;
        }

        return fallback;
    }

    public bool GetBool(string key, bool fallback = false)
    {
        if (!TryGetParam(key, out var el))
        {
            return fallback;
        }

        // A string must parse as a bool word, case-insensitively, so the string "1" gives
        // fallback, while the number 1 gives true and 0 gives false.
        return el.ValueKind switch
        {
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.String when bool.TryParse(el.GetString(), out var b) => b,
            JsonValueKind.Number when el.TryGetInt32(out var n) => n != 0,
            _ => fallback
        };
    }

    public string GetString(string key, string fallback = "")
    {
        if (!TryGetParam(key, out var el))
        {
            return fallback;
        }

        // Numbers and booleans come back as their raw JSON text, so 1.50 stays "1.50". Null,
        // arrays and objects give fallback.
        return el.ValueKind switch
        {
            JsonValueKind.String => el.GetString() ?? fallback,
            JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False => el.GetRawText(),
            _ => fallback
        };
    }

    public IReadOnlyList<int> GetIntList(string key)
    {
        if (!TryGetParam(key, out var el) || el.ValueKind != JsonValueKind.Array)
        {
            return Array.Empty<int>();
        }

        var list = new List<int>();
        // Items that are neither int-sized numbers nor integer strings are skipped without notice,
        // so the list can be shorter than the array.
        foreach (var item in el.EnumerateArray())
        {
            if (item.ValueKind == JsonValueKind.Number && item.TryGetInt32(out var n))
            {
                list.Add(n);
                continue;
            }
            if (item.ValueKind == JsonValueKind.String &&
                int.TryParse(item.GetString(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var s))
            {
                list.Add(s);
            }
        }

        return list;
    }

    public IReadOnlyList<string> GetStringList(string key)
    {
        if (!TryGetParam(key, out var el) || el.ValueKind != JsonValueKind.Array)
        {
            return Array.Empty<string>();
        }

        var list = new List<string>();
        foreach (var item in el.EnumerateArray())
        {
            // Strings are trimmed and blank ones dropped, and numbers keep their raw text.
            // Booleans, null and nested values are skipped.
            if (item.ValueKind == JsonValueKind.String)
            {
                var s = item.GetString();
                if (!string.IsNullOrWhiteSpace(s))
                {
                    list.Add(s.Trim());
                }
            }
            else if (item.ValueKind == JsonValueKind.Number)
            {
                list.Add(item.GetRawText());
            }
        }

        return list;
    }

    private static bool TryFindInDict(
        Dictionary<string, JsonElement>? dict,
        string key,
        out JsonElement element)
    {
        element = default;
        if (dict == null || dict.Count == 0)
        {
            return false;
        }

        // Tries an exact lookup first, then an ordinal case-insensitive scan, where the first
        // match in enumeration order wins if keys differ only by case.
        if (dict.TryGetValue(key, out element))
        {
            return true;
        }

        foreach (var (k, v) in dict)
        {
            if (string.Equals(k, key, StringComparison.OrdinalIgnoreCase))
            {
                element = v;
                return true;
            }
        }

        return false;
    }
}
