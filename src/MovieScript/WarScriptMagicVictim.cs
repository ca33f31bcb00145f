using System.Globalization;

namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// WAR_SCRIPT 指令中 victim 列表的单个攻击目标。
/// 多目标以分号 (<c>;</c>) 分隔，每个目标 3 字段 (<c>ID,HpChange,VicStatus</c>)。<br/>
/// <b>示例</b>：<c>11,-10,4096;15,-5,0</c><br/>
/// 解析结果包含两个目标：<c>(11, -10, 4096)</c> 和 <c>(15, -5, 0)</c>。
/// </summary>
/// <param name="VictimId">目标 ID。</param>
/// <param name="HpChange">HP 增减。</param>
/// <param name="VicStatus">受击状态值。</param>
public sealed record WarScriptMagicVictim(int VictimId, int HpChange, int VicStatus)
{
    /// <summary>
    /// 解析 victim 列表串。
    /// </summary>
    /// <param name="raw">victim 列表原始串，例如 <c>12,-10,4096;15,-5,0</c>。</param>
    /// <returns>解析后的 victim 列表；ID 非法的目标被静默丢弃，其余非法字段按 0 处理。</returns>
    public static List<WarScriptMagicVictim> ParseVictimInfo(string raw)
    {
        // Returns an empty list for null, empty or blank input. It never throws on malformed
        // entries.
        var list = new List<WarScriptMagicVictim>();
        if (string.IsNullOrWhiteSpace(raw))
        {
            return list;
        }

        // Empty segments such as a trailing ';' are skipped. For example, "11,-10,4096;" yields
        // one target.
        foreach (var part in raw.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var fields = part.Split(',', StringSplitOptions.TrimEntries);
            // A target whose ID is not an integer is dropped, for example "abc,1,2". Split always
            // returns at least one element, so the zero-length check never fires.
            if (fields.Length == 0 || !int.TryParse(fields[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var id))
            {
                continue;
            }
            // Missing or invalid HP and status fields default to 0. For example, "15" gives (15,
            // 0, 0), and any fields after the third are ignored.
            var hp = fields.Length > 1 && int.TryParse(fields[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var hpValue)
                ? hpValue
                : 0;
            var status = fields.Length > 2 && int.TryParse(fields[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out var statusValue)
                ? statusValue
                : 0;

            list.Add(new WarScriptMagicVictim(id, hp, status));
        }

        return list;
    }
}
