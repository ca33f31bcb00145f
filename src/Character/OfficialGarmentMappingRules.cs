/*
 * Rewrites an action name and an equipment id according to configured lookup tables. Action first
 * applies a remap keyed by role and worn equipment, then returns the mapped name from the first
 * conditional rule whose riding flag, role, action and slot conditions all match, or else the
 * remapped action. Part passes the equipment id through a fixed chain of remaps, and each stage
 * sees the previous stage's output.
 */
namespace Lordemex.SharedLogic.Character;

/// <summary>
/// 服装对应的动作与外观部位映射规则。
/// </summary>
public sealed class OfficialGarmentMappingRules
{
    /// <summary>
    /// Groups combine as an AND of ORs: every group needs at least one satisfied condition, and an
    /// empty Groups matches whenever the action is listed in Actions.
    /// </summary>
    public sealed class ConditionalRule
    {
        public int Id { get; set; }
        public bool Riding { get; set; }
        public int[] Roles { get; set; } = Array.Empty<int>();
        public Condition[][] Groups { get; set; } = Array.Empty<Condition[]>();
        public Dictionary<string, string> Actions { get; set; } = new();
        public int Qualification { get; set; }
    }

    public sealed class Condition
    {
        public string Slot { get; set; } = "";
        public int[] Equipment { get; set; } = Array.Empty<int>();
    }

    public Dictionary<int, Dictionary<int, Dictionary<string, string>>> ActionByRoleEquipment { get; set; } = new();
    public Dictionary<int, Dictionary<string, Dictionary<int, int>>> EquipmentByRoleAction { get; set; } = new();
    public Dictionary<string, Dictionary<int, int>> EquipmentByAction { get; set; } = new();
    public Dictionary<string, Dictionary<int, int>> ExtraEquipmentByAction { get; set; } = new();
    public Dictionary<int, int> EquipmentWhenRiding { get; set; } = new();
    public ConditionalRule[] ConditionalActions { get; set; } = Array.Empty<ConditionalRule>();

    /// <param name="action">动作名</param>
    public string Action(int role, IEnumerable<int> worn, string action,
        int weapon = 0, int horse = 0, bool riding = false)
    {
        int[] equipment = worn.ToArray();
        if (ActionByRoleEquipment.TryGetValue(role, out var byEquipment))
        {
            // Only the first worn id with an entry for this role is used, even when its map lacks
            // the action, which then stays unchanged.
            foreach (int id in equipment)
            {
                if (byEquipment.TryGetValue(id, out var actions))
                {
                    action = actions.GetValueOrDefault(action, action);
                    break;
                }
            }
        }
        foreach (var rule in ConditionalActions)
        {
            if (rule.Riding != riding || !rule.Roles.Contains(role)) continue;
            string mapped;
            // Cloth, pants, helm and pendant read worn positions 0 to 3, giving 0 when fewer items
            // are worn. Weapon and horse come from the parameters, and an unknown slot name tests
            // 0.
            if (rule.Actions.TryGetValue(action, out mapped)
                && rule.Groups.All(group => group.Any(condition => condition.Equipment.Contains(
                    condition.Slot switch
                    {
                        "cloth" => equipment.ElementAtOrDefault(0),
                        "pants" => equipment.ElementAtOrDefault(1),
                        "helm" => equipment.ElementAtOrDefault(2),
                        "pendant" => equipment.ElementAtOrDefault(3),
                        "weapon" => weapon,
                        "horse" => horse,
                        _ => 0,
                    }))))
                return mapped;
        }
        return action;
    }

    public int Part(int role, int equipment, string action, bool riding)
    {
        // The order matters: riding, global action, role action, role wildcard "*", then extra
        // action maps. For example, a riding remap 100→200 followed by a role map 200→300 yields
        // 300.
        if (riding) equipment = EquipmentWhenRiding.GetValueOrDefault(equipment, equipment);
        if (EquipmentByAction.TryGetValue(action, out var global))
            equipment = global.GetValueOrDefault(equipment, equipment);
        if (EquipmentByRoleAction.TryGetValue(role, out var roleActions))
        {
            if (roleActions.TryGetValue(action, out var roleMap))
                equipment = roleMap.GetValueOrDefault(equipment, equipment);
            if (roleActions.TryGetValue("*", out var wildcardMap))
                equipment = wildcardMap.GetValueOrDefault(equipment, equipment);
        }
        // Skipped while riding and for one named action.
        if (!riding && action != "guard_2024qx2"
            && ExtraEquipmentByAction.TryGetValue(action, out var extra))
            equipment = extra.GetValueOrDefault(equipment, equipment);
        return equipment;
    }
}
