/*
 * Chooses the automatic action for a battle unit. The config holds an enabled flag, the active
 * plan snapshot and the saved plans. Lookups find a unit in the active snapshot by formation slot
 * or by owner id and pet flag, then take its first preset action or first stage action, falling
 * back to a plain "attack" command. The static gates then swap skill or special commands the actor
 * cannot use for that same attack. The remaining DTOs carry config get/set requests, per-member
 * skill options, per-action sound hashes and a rule-banner push.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Auto-battle config DTO.
/// </summary>
public sealed class AutoBattleConfigDto
{
    [JsonPropertyName("enabled")]
    public bool Enabled { get; set; }

    [JsonPropertyName("active_snapshot")]
    public AutoBattlePlanDto? ActiveSnapshot { get; set; }

    [JsonPropertyName("plans")]
    public List<AutoBattlePlanDto> Plans { get; set; } = [];

    /// <summary>
    /// Ignores Enabled. It returns the first unit's Actions[0] when that list is non-empty,
    /// otherwise the first entry of stage 0, and null when there is no snapshot, no matching slot,
    /// or both lists are empty.
    /// </summary>
    public AutoBattleActionDto? GetPresetForSlot(int formationSlot)
    {
        var unit = ActiveSnapshot?.Units?.Find(x => x.Slot == formationSlot);
        if (unit == null) return null;
        if (unit.Actions != null && unit.Actions.Count > 0) return unit.Actions[0];
        var stage0 = unit.GetEffectiveStageActions(0);
        return stage0.Count > 0 ? stage0[0] : null;
    }

    public AutoBattleActionDto? GetActivePresetForSlot(int formationSlot)
        => Enabled ? GetPresetForSlot(formationSlot) : null;

    /// <summary>Preset action for a formation slot, falling back to a plain attack.</summary>
    public AutoBattleActionDto? GetAutoActionForSlot(int formationSlot)
    {
        // The Enabled check comes first, so a disabled config yields null rather than an attack.
        // When enabled, a missing preset or one with an empty Cmd gives an attack with Target 0;
        // for example, slot 3 with no unit gives attack, Param "", Target 0.
        if (!Enabled) return null;
        var preset = GetPresetForSlot(formationSlot);
        if (preset != null && !string.IsNullOrEmpty(preset.Cmd)) return preset;
        return new AutoBattleActionDto { Cmd = "attack", Param = "", Target = 0 };
    }

    public AutoBattleActionDto? GetAutoActionForOwner(long ownerId, bool isPet)
        => GetAutoActionForOwnerStage(ownerId, isPet, successActCount: 0);

    /// <summary>
    /// All ordered actions for a given phase.
    /// </summary>
    public List<AutoBattleActionDto>? GetAutoStageActionsForOwner(long ownerId, bool isPet, int successActCount)
    {
        // Null here means auto-battle is off, while any list means use it; callers rely on that
        // distinction.
        if (!Enabled) return null;
        var unit = ActiveSnapshot?.Units?.Find(x => x.OwnerId == ownerId && x.IsPet == isPet);
        // An owner with no matching unit still gets a one-item list holding a plain attack, so the
        // result is never empty in this case.
        if (unit == null) return [new() { Cmd = "attack", Param = "", Target = 0 }];
        // The stage list is passed through as is and may be empty; GetAutoActionForOwnerStage
        // turns an empty list into an attack.
        return unit.GetEffectiveStageActions(successActCount);
    }

    /// <summary>
    /// Selects the first action by unit ownership id and phase.
    /// </summary>
    public AutoBattleActionDto? GetAutoActionForOwnerStage(long ownerId, bool isPet, int successActCount)
    {
        var stageList = GetAutoStageActionsForOwner(ownerId, isPet, successActCount);
        if (stageList == null) return null;
        if (stageList.Count <= 0) return new() { Cmd = "attack", Param = "", Target = 0 };
        return stageList[0];
    }

    /// <summary>
    /// Applies ownership gating for skill actions before they enter a resolver.
    /// Numeric skill ids can be checked against the actor.
    /// </summary>
    public static AutoBattleActionDto? ApplyOwnershipGate(AutoBattleActionDto? act, Func<int, bool>? hasSkillId)
    {
        // A null action or a null lookup means no gating, and the action is returned unchanged.
        if (act == null || hasSkillId == null) return act;
        // Only skills with a numeric Param are checked; a non-numeric skill Param passes through.
        // For example, Param "12" with hasSkillId(12) false becomes an attack that keeps the
        // original Target.
        if (act.Cmd == "skill"
            && int.TryParse(act.Param, out var skillId)
            && !hasSkillId(skillId))
        {
            return new AutoBattleActionDto { Cmd = "attack", Param = "", Target = act.Target };
        }

        return act;
    }

    /// <summary>Command-specific guard that falls back to a plain attack.</summary>
    public static AutoBattleActionDto? ApplyCommandOwnershipGate(
        AutoBattleActionDto? act,
        Func<int, bool>? hasSkillId,
        Func<string, bool>? hasEquipSpecial,
        Func<string, bool>? hasSkillName = null)
    {
        if (act == null) return null;
        // A Target of -3 becomes 0 only in the fallback attacks built below; an action that passes
        // the checks is returned with its -3 intact. For example, an unowned skill with Target 2
        // falls back to an attack on 2, while one with Target -3 falls back to an attack on 0.
        var legacyAutoTargetSlot = act.Target == -3 ? 0 : act.Target;
        if (act.Cmd == "skill")
        {
            // An empty skill Param falls back to an attack even when every callback is null.
            if (string.IsNullOrEmpty(act.Param)) return new() { Cmd = "attack", Param = "", Target = legacyAutoTargetSlot };
            var byId = int.TryParse(act.Param, out var skid);
            // A numeric Param is checked by id, any other Param by name; when the matching
            // callback is null the skill is let through.
            if (byId)
            {
                if (hasSkillId != null && !hasSkillId(skid)) return new() { Cmd = "attack", Param = "", Target = legacyAutoTargetSlot };
            }
            else if (hasSkillName != null && !hasSkillName(act.Param))
            {
                return new() { Cmd = "attack", Param = "", Target = legacyAutoTargetSlot };
            }
        }
        else if (act.Cmd == "special")
        {
            // An empty special Param always falls back; a non-empty Param is checked only when
            // hasEquipSpecial is given.
            if (string.IsNullOrEmpty(act.Param) || (hasEquipSpecial != null && !hasEquipSpecial(act.Param)))
                return new() { Cmd = "attack", Param = "", Target = legacyAutoTargetSlot };
        }

        // Commands other than skill and special, including plain attacks, are returned unchanged.
        return act;
    }
}

/// <summary>
/// Has no members; the request type alone identifies the call.
/// </summary>
public sealed class AutoBattleConfigGetRequestDto;

public sealed class AutoBattleMemberSkillsDto
{
    [JsonPropertyName("owner_id")]
    public long OwnerId { get; set; }

    [JsonPropertyName("is_pet")]
    public bool IsPet { get; set; }

    [JsonPropertyName("has_lihun")]
    public bool HasLihun { get; set; }

    [JsonPropertyName("skills")]
    public List<AutoBattleSkillOptDto> Skills { get; set; } = new();
}

public sealed class AutoBattleConfigGetResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; } = true;

    [JsonPropertyName("config")]
    public AutoBattleConfigDto Config { get; set; } = new();

    [JsonPropertyName("member_skills")]
    public List<AutoBattleMemberSkillsDto> MemberSkills { get; set; } = new();
}

public sealed class AutoBattleConfigSetRequestDto
{
    [JsonPropertyName("config")]
    public AutoBattleConfigDto Config { get; set; } = new();
}

public sealed class UnitActionSoundSliceDto
{
    /// <summary>
    /// Under WhenWritingDefault, a UnitNumber of 0 is left out of the JSON.
    /// </summary>
    [JsonPropertyName("unit_number")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int UnitNumber { get; set; }

    [JsonPropertyName("model_key")]
    public string ModelKey { get; set; } = string.Empty;

    /// <summary>
    /// Maps each action key string to an unsigned 32-bit hash.
    /// </summary>
    [JsonPropertyName("action_hashes")]
    public Dictionary<string, uint> ActionHashes { get; set; } = new();
}

/// <summary>
/// None of the properties has an ignore condition, and every string defaults to empty, so each
/// field is always written, even when unset.
/// </summary>
public sealed class BattleRuleBannerPushDto
{
    [JsonPropertyName("visible")]
    public bool Visible { get; set; }

    [JsonPropertyName("session_id")]
    public string SessionId { get; set; } = string.Empty;

    [JsonPropertyName("current_round")]
    public int CurrentRound { get; set; }

    [JsonPropertyName("target_rounds")]
    public int TargetRounds { get; set; }

    [JsonPropertyName("rule_code")]
    public string RuleCode { get; set; } = string.Empty;

    [JsonPropertyName("title_zh")]
    public string TitleZh { get; set; } = string.Empty;

    [JsonPropertyName("desc_zh")]
    public string DescZh { get; set; } = string.Empty;

    [JsonPropertyName("outcome_mode")]
    public string OutcomeMode { get; set; } = string.Empty;

    [JsonPropertyName("settle_outcome_label_zh")]
    public string SettleOutcomeLabelZh { get; set; } = string.Empty;

    [JsonPropertyName("environment_key")]
    public string EnvironmentKey { get; set; } = string.Empty;

    [JsonPropertyName("environment_label_zh")]
    public string EnvironmentLabelZh { get; set; } = string.Empty;

    [JsonPropertyName("extra_hint_zh")]
    public string ExtraHintZh { get; set; } = string.Empty;

    [JsonPropertyName("atmosphere_preset")]
    public string AtmospherePreset { get; set; } = string.Empty;
}
