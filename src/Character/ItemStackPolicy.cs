namespace Lordemex.SharedLogic.Character;

/// <summary>
/// 物品叠加上限规则（见 docs/logic/item-stack-rules.md）。
/// 默认 99；由上层提供元数据解析器。
/// </summary>
public static class ItemStackPolicy
{
    /// <summary>
    /// 返回某物品 ID 的叠加上限。
    /// 未设置解析器时全部返回 99。
    /// </summary>
    public static Func<int, int>? Resolver;

    /// <summary>名称解析器。</summary>
    public static Func<string, int>? NameResolver;

    /// <summary>
    /// A resolver returning a value is used as is, with no clamping; the 99 default applies only
    /// when no resolver is set.
    /// </summary>
    public static int GetLimit(int itemId) => Resolver?.Invoke(itemId) ?? 99;
    public static int GetLimitByName(string name) => NameResolver?.Invoke(name) ?? 99;

    /// <summary>
    /// 叠加上限规则：
    ///   - 装备（category==2）一律 1
    ///   - 不可叠加 && limit≤1   → 1
    ///   - 其他                  → max(1, limit)
    /// </summary>
    public static int LimitRule(bool stackable, int category, int stackLimit)
    {
        // Category 2 is checked first, so it stays at 1 even when stackable with a higher limit.
        if (category == 2) return 1;
        if (!stackable && stackLimit <= 1) return 1;
        // A zero or negative limit still yields 1, so every item occupies at least one slot.
        return Math.Max(1, stackLimit);
    }
}
