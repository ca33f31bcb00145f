namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Enums;

/// <summary>
/// 技能 rarity。排序 低级 &lt; 高级 &lt; 超级 &lt; 限定。
/// </summary>
public static class SkillRarity
{
    public const string 低级 = "低级";
    public const string 高级 = "高级";
    public const string 超级 = "超级";
    public const string 限定 = "限定";

    /// <summary>
    /// The ordinal follows the rarity order 1 to 4. Unknown, null or empty input gives 0, which
    /// sorts below 低级.
    /// </summary>
    public static int Ordinal(string rarity) => rarity switch // 用于排序
    {
        低级 => 1,
        高级 => 2,
        超级 => 3,
        限定 => 4,
        _ => 0,
    };

    /// <summary>
    /// Null or empty means unset and is accepted. Anything else must have a nonzero ordinal.
    /// </summary>
    public static bool IsValid(string v) => string.IsNullOrEmpty(v) || Ordinal(v) > 0;
}
