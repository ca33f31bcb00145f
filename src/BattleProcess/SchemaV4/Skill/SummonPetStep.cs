/*
 * Builds the SummonPet effect step. pet_id and character_id are always written, while auth_code
 * and trigger_skill_id appear only when non-empty.
 */
using System.Collections.Generic;
using System.Text.Json;

using static Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill.EffectAuthor;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// <c>SummonPet(pet_id, character_id, auth_code?, trigger_skill_id?)</c> — DSL schema case 名为 <c>SummonPet</c>。
/// </summary>
public sealed record SummonPetStep(
    long PetId,
    long CharacterId,
    string AuthCode = null,
    string TriggerSkillId = null)
    : EffectAuthor
{
    public override EffectStep ToStep()
    {
        // The two identifiers are written without any check on their values, so 0 is sent as is.
        var p = new Dictionary<string, JsonElement>
        {
            ["pet_id"] = J(PetId),
            ["character_id"] = J(CharacterId),
        };
        if (!string.IsNullOrEmpty(AuthCode)) p["auth_code"] = J(AuthCode);
        // TriggerSkillId is a string and is passed through unchanged rather than written as a
        // number.
        if (!string.IsNullOrEmpty(TriggerSkillId)) p["trigger_skill_id"] = J(TriggerSkillId);
        return Step("SummonPet", p);
    }
}
