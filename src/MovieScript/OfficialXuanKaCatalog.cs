/*
 * Turns a raw card value from script text into a target shape ID through a fixed card-to-shape
 * table, reporting failure instead of throwing.
 */
using System.Globalization;

namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// 官方 M2PC_MB_XuanKa_cfg.udif。
/// </summary>
public static class OfficialXuanKaCatalog
{
    /// <summary>
    /// Cards 13110 to 13114 all map to the same shape, 2175, so the table cannot be inverted.
    /// </summary>
    public static readonly IReadOnlyDictionary<int, int> CardToShapeMap =
        new Dictionary<int, int>
        {
            [13100] = 2145,
            [13101] = 2146,
            [13102] = 2147,
            [13103] = 2148,
            [13104] = 2149,
            [13110] = 2175,
            [13111] = 2175,
            [13112] = 2175,
            [13113] = 2175,
            [13114] = 2175,
        };

    /// <summary>
    /// The input is trimmed and parsed as an invariant-culture integer. " 13102 " gives 2147 and
    /// true, while "abc", "0" or "13105" give false and leave targetShapeId at 0.
    /// </summary>
    public static bool TryResolveTargetShapeId(string? rawXuanKa, out int targetShapeId)
    {
        targetShapeId = 0;
        if (string.IsNullOrWhiteSpace(rawXuanKa))
            return false;

        if (!int.TryParse(
                rawXuanKa.Trim(),
                NumberStyles.Integer,
                CultureInfo.InvariantCulture,
                out int cardKey) || cardKey <= 0)
        {
            return false;
        }

        if (CardToShapeMap.TryGetValue(cardKey, out int mapped) && mapped > 0)
        {
            targetShapeId = mapped;
            return true;
        }

        return false;
    }
}
