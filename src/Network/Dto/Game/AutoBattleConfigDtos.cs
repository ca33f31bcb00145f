/*
 * Defines the JSON shapes for getting and setting the auto-battle configuration, and works out
 * which action a unit performs automatically. Lookups go through the active snapshot's units,
 * either by formation slot or by owner id and pet flag. When no usable action is found, they fall
 * back to a plain attack with an empty param and target 0. Two static gates can then turn a skill
 * or special command into an attack when a caller-supplied ownership check rejects it.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// The config object used in both the get response and the set request. Enabled gates every
/// instance lookup except GetPresetForSlot.
/// </summary>
public sealed class AutoBattleConfigDto
{
    [JsonPropertyName("enabled")]
    public bool Enabled { get; set; } = false;
    [JsonPropertyName("active_snapshot")]
    public AutoBattlePlanDto? ActiveSnapshot { get; set; } = null;
    [JsonPropertyName("plans")]
    public List<AutoBattlePlanDto> Plans { get; set; } = new();

    /// <summary>队伍为 1..5 代：背包 CustomActions 表无回合维度，始终取本代 Actions[0]。</summary>
    public AutoBattleActionDto? GetPresetForSlot(int formationSlot)
    {
        // A null snapshot or null unit list yields null here. If several units share a slot, only
        // the first match is used.
        var u = ActiveSnapshot?.Units?.Find(x => x.Slot == formationSlot);
        if (u == null) return null;
        if (u.Actions != null && u.Actions.Count > 0)
            return u.Actions[0];
        // Only reached when Actions is null or empty; in that case stage 0 of the effective stage
        // actions supplies the preset.
        var eff = u.GetEffectiveStageActions(0);
        return eff.Count > 0 ? eff[0] : null;
    }

    public AutoBattleActionDto? GetActivePresetForSlot(int formationSlot) =>
        !Enabled ? null : GetPresetForSlot(formationSlot);

    public AutoBattleActionDto? GetAutoActionForSlot(int formationSlot)
    {
        if (!Enabled) return null;
        var preset = GetPresetForSlot(formationSlot);
        // A preset whose Cmd is null or empty counts as unset, so the unit falls back to a basic
        // attack.
        if (preset != null && !string.IsNullOrEmpty(preset.Cmd)) return preset;
        return new AutoBattleActionDto { Cmd = "attack", Param = "", Target = 0 };
    }

    /// <summary>按 owner_id / is_pet 查快照单位（人物 is_pet=false、佩宠 true）。</summary>
    public AutoBattleActionDto? GetAutoActionForOwner(long ownerId, bool isPet) =>
        GetAutoActionForOwnerStage(ownerId, isPet, 0);

    /// <summary>与 <see cref="GetAutoActionForOwner"/> 相同取表逻辑；根据当前回合已成功执行代数（0-4）选取对应一代动作。</summary>
    public List<AutoBattleActionDto>? GetAutoStageActionsForOwner(long ownerId, bool isPet, int successActCount)
    {
        if (!Enabled) return null;
        // Units are matched by owner id and pet flag, so a character and its pet with the same
        // owner id stay distinct.
        var u = ActiveSnapshot?.Units?.Find(x => x.OwnerId == ownerId && x.IsPet == isPet);
        if (u == null)
        {
            // An unlisted owner or a missing snapshot still gets a one-element attack list rather
            // than null.
            return new List<AutoBattleActionDto>
            {
                new AutoBattleActionDto { Cmd = "attack", Param = "", Target = 0 },
            };
        }

        return u.GetEffectiveStageActions(successActCount);
    }

    public AutoBattleActionDto? GetAutoActionForOwnerStage(long ownerId, bool isPet, int successActCount)
    {
        var list = GetAutoStageActionsForOwner(ownerId, isPet, successActCount);
        if (list == null)
            return null;
        // An empty stage list falls back to attack, while a null list (auto-battle disabled) is
        // passed on as null.
        return list.Count > 0 ? list[0] : new AutoBattleActionDto { Cmd = "attack", Param = "", Target = 0 };
    }

    /// <summary>仅「武器大招」按技能 id 鉴权；门派/内丹等其他技能不依赖快照校验。</summary>
    public static AutoBattleActionDto? ApplyOwnershipGate(AutoBattleActionDto? act, Func<int, bool>? hasSkillId)
    {
        if (act == null || hasSkillId == null)
            return act;
        // Only numeric skill params are checked. A non-numeric param or any other command passes
        // through unchanged, and a replacement attack keeps the original target.
        if (act.Cmd == "skill" && int.TryParse(act.Param, out var skillId) && !hasSkillId(skillId))
            return new AutoBattleActionDto { Cmd = "attack", Param = "", Target = act.Target };
        return act;
    }

    public static AutoBattleActionDto? ApplyCommandOwnershipGate(
        AutoBattleActionDto? act,
        Func<int, bool>? hasSkillId,
        Func<string, bool>? hasEquipSpecial,
        Func<string, bool>? hasSkillName = null)
    {
        if (act == null)
            return null;
        // Target -3 becomes 0 only in replacement actions; an action that passes the gate is
        // returned with its target untouched.
        var norm = act.Target == -3 ? 0 : act.Target;
        if (act.Cmd == "skill")
        {
            if (string.IsNullOrEmpty(act.Param))
                return new AutoBattleActionDto { Cmd = "attack", Param = "", Target = norm };
            // Numeric params are checked by id and other text by name, and a null checker lets
            // that form pass. For example, Cmd skill, Param 12, Target -3 with hasSkillId(12)
            // false becomes an attack with Target 0.
            if (int.TryParse(act.Param, out var id))
            {
                if (hasSkillId != null && !hasSkillId(id))
                    return new AutoBattleActionDto { Cmd = "attack", Param = "", Target = norm };
            }
            else if (hasSkillName != null && !hasSkillName(act.Param))
            {
                return new AutoBattleActionDto { Cmd = "attack", Param = "", Target = norm };
            }
        }
        else if (act.Cmd == "special")
        {
            // A special command with no param is always downgraded, even when no equipment checker
            // is given.
            if (string.IsNullOrEmpty(act.Param) || (hasEquipSpecial != null && !hasEquipSpecial(act.Param)))
                return new AutoBattleActionDto { Cmd = "attack", Param = "", Target = norm };
        }

        return act;
    }
}

/// <summary>
/// Has no members, so it serializes to an empty JSON object.
/// </summary>
public sealed class AutoBattleConfigGetRequestDto
{
}

/// <summary>供背包可配技能快照使用。</summary>
public sealed class AutoBattleSkillOptDto
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    /// <summary>
    /// 武器主技能固定为 <c>skill</c>，与 <see cref="AutoBattleActionDto.Cmd"/> 写入侧一致。<br/>
    /// 人物主技=<c>skill</c>，门派=<c>faction</c>，内丹=<c>inner_elixir</c>；其余 cmd= 同 Id。
    /// </summary>
    [JsonPropertyName("kind")]
    public string Kind { get; set; } = "skill";

    /// <summary>
    /// <c>skill</c>（武器）：0=不消耗、1=气、2=怒、3=根据情况。人物主技固定 0。<br/>
    /// 内丹：0=不消耗、2=怒、3=根据情况（无<c>气</c>条类消耗）。
    /// </summary>
    [JsonPropertyName("rage_cost")]
    public int RageCost { get; set; } = 0;

    /// <summary>
    /// 大乱斗/天下第一：<c>enemy</c> / <c>friendly</c> / <c>self</c>（自策展示须 <c>friendly</c>）/ <c>all</c>。纯武侠等忽略。<br/>
    /// 经验镜：与 <c>AutoBattleCongratsPageActions</c> 的 <c>deal_targert</c> 一致 —<br/>
    /// <c>0</c>=<c>friendly</c>（自己 <c>self_new</c>）<br/>
    /// <c>1</c>=<c>self</c>（自己队伍 <c>self_team_*</c>）<br/>
    /// <c>2</c>=<c>enemy</c>（敌方 <c>enemy_*</c>）<br/>
    /// <c>3</c>=<c>all</c>（<c>all_fight</c>）
    /// </summary>
    [JsonPropertyName("target_side")]
    public string TargetSide { get; set; } = "";
}

public sealed class AutoBattleMemberSkillsDto
{
    [JsonPropertyName("owner_id")]
    public long OwnerId { get; set; }

    [JsonPropertyName("is_pet")]
    public bool IsPet { get; set; }

    /// <summary>
    /// 当前背包 <c>AllAfterSkillDto</c> 中是否出现「离魂」（技能名含「离魂」）。<br/>
    /// <b>不等价于角色等级</b>，且不能单靠它判断<b>队伍是否已全员离魂</b>（仅当 <c>OwnerId</c> 映射为本账号人物时可参考）。
    /// </summary>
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

    /// <summary>与队伍无关，列出服务端配置表角色与宠物各自可配技能（反映当前护法等背包快照）。</summary>
    [JsonPropertyName("member_skills")]
    public List<AutoBattleMemberSkillsDto> MemberSkills { get; set; } = new();
}

public sealed class AutoBattleConfigSetRequestDto
{
    [JsonPropertyName("config")]
    public AutoBattleConfigDto Config { get; set; } = new();
}

/// <summary>
/// Success defaults to true and Reason to empty, so a response that omits these fields reads as a
/// success.
/// </summary>
public sealed class AutoBattleConfigSetResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; } = true;

    [JsonPropertyName("reason")]
    public string Reason { get; set; } = "";
}
