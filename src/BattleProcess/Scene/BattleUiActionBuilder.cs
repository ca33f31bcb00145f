/*
 * Turns a UI command string, with a parameter and a target id, into a BattleAction. It picks the
 * action type by an exact, case-sensitive match on the command and copies only the fields that
 * type uses.
 */
using Lordemex.SharedLogic.BattleProcess.Entities;

namespace Lordemex.SharedLogic.BattleProcess.Scene;

public static class BattleUiActionBuilder
{
    public static Entities.BattleAction Build(string cmd, string param, string targetInstanceId)
    {
        // Null inputs become empty strings, so the switch and every assigned field see a non-null
        // value.
        cmd = cmd ?? string.Empty;
        param = param ?? string.Empty;
        targetInstanceId = targetInstanceId ?? string.Empty;

        // skill and special yield identical Skill actions, and attack is a Skill with the fixed id
        // 10001. summon targets param when it is non-empty, else targetInstanceId. defend, flee
        // and recall keep no target, and an unknown command gives a default BattleAction.
        return cmd switch
        {
            "skill" => new Entities.BattleAction { Type = BattleActionType.Skill, SkillId = param, TargetInstanceId = targetInstanceId },
            "special" => new Entities.BattleAction { Type = BattleActionType.Skill, SkillId = param, TargetInstanceId = targetInstanceId },
            "attack" => new Entities.BattleAction { Type = BattleActionType.Skill, SkillId = "10001", TargetInstanceId = targetInstanceId },
            "item" => new Entities.BattleAction { Type = BattleActionType.Item, ItemId = param, TargetInstanceId = targetInstanceId },
            "defend" => new Entities.BattleAction { Type = BattleActionType.Defend },
            "flee" => new Entities.BattleAction { Type = BattleActionType.Escape },
            "capture" => new Entities.BattleAction { Type = BattleActionType.Capture, TargetInstanceId = targetInstanceId },
            "protect" => new Entities.BattleAction { Type = BattleActionType.Protect, TargetInstanceId = targetInstanceId },
            "summon" => new Entities.BattleAction { Type = BattleActionType.Summon, TargetInstanceId = string.IsNullOrEmpty(param) ? targetInstanceId : param },
            "recall" => new Entities.BattleAction { Type = BattleActionType.Recall },
            _ => new Entities.BattleAction(),
        };
    }
}
