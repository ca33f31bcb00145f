/*
 * Keeps a process-wide index of skill definitions in two static dictionaries, one keyed by Id and
 * one by Metadata.SkillId, both filled by Register. Lookups return null for missing or unknown
 * keys, and Clear empties both indexes.
 */
using System.Globalization;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

public static class SkillDefinitionV4Registry
{
    private static readonly Dictionary<int, SkillDefinitionV4> _byNum = new();
    private static readonly Dictionary<string, SkillDefinitionV4> _byId = new();

    public static void Register(SkillDefinitionV4 skill)
    {
        if (skill == null || string.IsNullOrEmpty(skill.Id)) return;
        // A later registration with the same Id or SkillId replaces the earlier entry. A skill
        // without a positive SkillId can be found only by Id.
        _byId[skill.Id] = skill;
        if (skill.Metadata != null && skill.Metadata.SkillId > 0) _byNum[skill.Metadata.SkillId] = skill;
    }

    public static SkillDefinitionV4? Get(int skillId)
        => skillId > 0 && _byNum.TryGetValue(skillId, out var v) ? v : null;

    public static SkillDefinitionV4? GetByName(string? name)
        => !string.IsNullOrEmpty(name) && _byId.TryGetValue(name, out var v) ? v : null;

    /// <summary>无法解析成正整数时回退到按 Id 字符串查找。</summary>
    public static SkillDefinitionV4? Get(string? id)
    {
        if (string.IsNullOrEmpty(id)) return null;
        // For example, "42" tries SkillId 42 first and falls back to an Id of "42", while "-3" or
        // "fire" go straight to the Id lookup.
        if (int.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out var num) && num > 0)
        {
            var n = Get(num);
            if (n != null) return n;
        }
        return GetByName(id);
    }

    /// <summary>
    /// Returns the live Id dictionary rather than a copy, so it reflects later Register and Clear
    /// calls.
    /// </summary>
    public static IReadOnlyDictionary<string, SkillDefinitionV4> All() => _byId;
    public static int Count => _byId.Count;
    public static void Clear() { _byId.Clear(); _byNum.Clear(); }
}
