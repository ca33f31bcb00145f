namespace Lordemex.SharedLogic.DirectorBenchmark;

/// <summary>神兽派发计划中的一格：(成员槽, 宠物位) → 造型/形态/星阶/战术原型，Order 为 1 起的授予顺序。</summary>
public sealed record ShenShouAssignment(
    int SlotIndex,
    int SubSlotIndex,
    string Model,
    string Form,
    int StarLevel,
    string TacticalArchetype,
    int Order);

/// <summary>召唤兽技能目录缓存：专属/特殊/超级稀有度技能集合，以及 (造型, 形态) → 神兽原生特技。</summary>
public sealed class PetSkillCatalogCache
{
    /// <summary>
    /// Ordinal comparers make membership an exact, case-sensitive match.
    /// </summary>
    public HashSet<string> ExclusiveSkills { get; } = new(StringComparer.Ordinal);
    public HashSet<string> SpecialSkills { get; } = new(StringComparer.Ordinal);
    public HashSet<string> SuperRaritySkills { get; } = new(StringComparer.Ordinal);
    public Dictionary<(string Model, string Form), List<string>> NativeShenShouSpecialSkills { get; } = new();
}

public static class DirectorBenchmarkConstructionKit
{
    /// <summary>
    /// 能力积木家族：去掉「超级/高级」稀有度前缀后的技能本名，同一家族在一只宠物上只保留一本（高级必杀与超级必杀互斥）。
    /// </summary>
    public static string GetComboFamily(string skill)
    {
        if (string.IsNullOrWhiteSpace(skill)) return string.Empty;
        var name = skill.Trim();
        // Only one leading prefix is removed, and the rest is not trimmed again. A name made of a
        // prefix alone becomes empty.
        if (name.StartsWith("超级", StringComparison.Ordinal) || name.StartsWith("高级", StringComparison.Ordinal))
            name = name[2..];
        return name;
    }
}
