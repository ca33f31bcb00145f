/*
 * Decides whether a character's body appearance needs the mapped form, using configured sets of
 * roles, actions and equipment ids. A listed role or action alone is enough; otherwise the worn
 * items decide.
 */
namespace Lordemex.SharedLogic.Character;

/// <summary>
/// 身体外观是否需要映射的判定规则。
/// 上层负责传入规则数据；本类只做纯决策，便于独立测试。
/// </summary>
public sealed class OfficialBodyMappingRules
{
    public HashSet<int> AlwaysRoles { get; set; } = new();
    public HashSet<string> Actions { get; set; } = new();
    public HashSet<int> Equipment { get; set; } = new();
    public HashSet<int> LegacyEquipment { get; set; } = new();
    public HashSet<int> LegacyFlightRoles { get; set; } = new();
    public HashSet<string> LegacyFlightActions { get; set; } = new();
    public int LegacyFlightEquipment { get; set; }

    /// <summary>
    /// 判定是否需要映射外观。
    /// worn 中 (id >> 13 &amp; 7) &lt; 4 的物品先按 16 对齐再比对。
    /// </summary>
    public bool RequiresMapped(int role, string action, IEnumerable<int> worn)
    {
        if (AlwaysRoles.Contains(role) || Actions.Contains(action)) return true;
        // Items whose bits 13–15 are below 4 are rounded down to a multiple of 16 before lookup,
        // e.g. 16389 becomes 16384.
        int[] equipment = worn.Select(id => (id >> 13 & 7) < 4 ? id - id % 16 : id).ToArray();
        if (LegacyFlightRoles.Contains(role)
            && LegacyFlightActions.Contains(action)
            && equipment.Contains(LegacyFlightEquipment)) return true;
        // A worn id absent from LegacyEquipment also forces mapping; no worn items gives false.
        return equipment.Any(id => Equipment.Contains(id) || !LegacyEquipment.Contains(id));
    }
}
