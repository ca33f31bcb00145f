/*
 * Describes a status-removal skill effect and turns it into a "RemoveStatus" effect step that
 * carries only the status name.
 */
namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>Skill 効果: 状態解除 / remove_status。</summary>
public sealed record RemoveStatusStep(string StatusName) : EffectAuthor
{
    public override EffectStep ToStep()
        => Step("RemoveStatus", new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["status_name"] = J(StatusName),
        });
}
