using System.Collections.Concurrent;
using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.Skill;

/// <summary>
/// 装备特技静态数据注册表（per-item 粒度）。
/// <para>key = <see cref="EquipSkillJson.Id"/>。</para>
/// </summary>
public static class EquipSkillRegistry
{
    /// <summary>
    /// A plain Dictionary with no locking. Concurrent Register and Get from several threads are not
    /// synchronized.
    /// </summary>
    private static readonly Dictionary<string, EquipSkillJson> _equipSkills = new();

    /// <summary>Register 注册单个装备特技（key = equip.Id）。</summary>
    public static void Register(EquipSkillJson? equip)
    {
        // Null entries and entries with an empty id are dropped without any error.
        if (equip == null || string.IsNullOrEmpty(equip.Id)) return;
        // A second entry with the same id replaces the first; the last write wins.
        _equipSkills[equip.Id] = equip;
    }

    /// <summary>Lookup 按 equipId 查表；miss 返回 null（调用方决定 fallback 行为）。</summary>
    public static EquipSkillJson? Get(string equipId)
    {
        // Null or empty ids always miss instead of throwing.
        if (string.IsNullOrEmpty(equipId)) return null;
        return _equipSkills.TryGetValue(equipId, out var v) ? v : null;
    }

    /// <summary>Has 查询是否已注册该 ID（不创建默认值）。</summary>
    public static bool Has(string equipId) => Get(equipId) != null;

    /// <summary>Clear 清空注册表。</summary>
    public static void Clear() => _equipSkills.Clear();

    public static int Count => _equipSkills.Count;

    /// <summary>
    /// Returns a live view of the values. Registering or clearing while enumerating it throws.
    /// </summary>
    public static IEnumerable<EquipSkillJson> All() => _equipSkills.Values;
}
