/*
 * Groups small request and response bodies for character operations: attribute-point preview,
 * rename, test-item equip, leader switch, full-snapshot fetch, official wardrobe save, reset,
 * party formation and HUD settings, skill changes and a snapshot wrapper. Each property is bound
 * to a snake_case JSON name, and initializers give the value used when a key is absent. Several
 * requests name their target by character_id, the reset and skill requests use target_account_id,
 * and the formation, follow and HUD requests carry no id at all.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

#region 属性预览（属性加点预览，不落库）

/// <summary>属性加点预览响应</summary>
public sealed class PreviewCharacterAttrResponseDto
{
    /// <summary>true 表示服务端已成功返回预览</summary>
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    /// <summary>当 success=false 时为失败原因</summary>
    [JsonPropertyName("reason")]
    public string Reason { get; set; }

    /// <summary>响应关联的请求序号</summary>
    [JsonPropertyName("request_seq")]
    public long RequestSeq { get; set; }

    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    /// <summary>可用自由点余额</summary>
    [JsonPropertyName("free_points")]
    public int FreePoints { get; set; }

    /// <summary>分配前的派生属性，作为对比基准</summary>
    [JsonPropertyName("base")]
    public PreviewCharacterDerivedDto Base { get; set; }

    /// <summary>分配后的派生属性预览</summary>
    [JsonPropertyName("preview")]
    public PreviewCharacterDerivedDto Preview { get; set; }
}
#endregion

#region 改名

/// <summary>改名请求</summary>
public class RenameRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    /// <summary>
    /// Empty by default, so a request built without setting it sends an empty name rather than
    /// null.
    /// </summary>
    [JsonPropertyName("new_name")]
    public string NewName { get; set; } = "";
}
#endregion

#region 装备物品 /queued/equip/test_item

/// <summary>协议：queued/equip/test_item。</summary>
public class EquipTestItemRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
}
#endregion

#region 切换队长函数
/// <summary>切换队长请求</summary>
public class SwitchLeaderRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
}

/// <summary>get_character_full：请求角色的完整属性快照</summary>
public class GetCharacterFullRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }
}
#endregion

#region 官方武器套装收藏（官方武器.cs）

/// <summary>official_wardrobe_save：保存或合并官方武器套收藏（characters.official_wardrobe）。</summary>
public sealed class SaveOfficialWardrobeRequestDto
{
    [JsonPropertyName("character_id")]
    public long CharacterId { get; set; }

    /// <summary>true 时合并到服务端已有收藏（并集）；false 则整包覆盖为客户端提交内容。</summary>
    [JsonPropertyName("merge_fields")]
    public bool MergeFields { get; set; }

    /// <summary>JSON 字符串形式的收藏内容。</summary>
    [JsonPropertyName("selection_json")]
    public string SelectionJson { get; set; } = "{}";
}
#endregion

#region 重置角色

/// <summary>协议：queued/character/reset。</summary>
public class ResetCharacterRequestDto
{
    [JsonPropertyName("target_account_id")]
    public long TargetAccountId { get; set; }
}
#endregion
#region esc3 队形与视觉
 

/// <summary>protocol: party_set_formation</summary>
public class SetFormationRequestDto
{
    /// <summary>队形代号：普通/防御/范围/生存/强攻</summary>
    [JsonPropertyName("formation")]
    public string Formation { get; set; } = "普通";
}

/// <summary>protocol: party_set_follow_teammates</summary>
public class SetFollowTeammatesRequestDto
{
    /// <summary>
    /// Defaults to true, so a body without this key turns following on.
    /// </summary>
    [JsonPropertyName("follow")]
    public bool Follow { get; set; } = true;
}

/// <summary>protocol: char_set_hud_skin</summary>
public class SetHudSkinRequestDto
{
    /// <summary>
    /// Falls back to "现有" when the key is missing.
    /// </summary>
    [JsonPropertyName("hud_skin")]
    public string HudSkin { get; set; } = "现有";
}
#endregion

#region 添加技能
/// <summary>技能操作请求</summary>
public class CharSkillRequestDto
{
    /// <summary>
    /// Defaults to "add"; SourceType has no initializer and stays null if it is not sent, while
    /// SkillName starts as an empty string.
    /// </summary>
    [JsonPropertyName("op")]
    public string Op { get; set; } = "add";

    [JsonPropertyName("skill_id")]
    public int SkillId { get; set; }

    [JsonPropertyName("source_type")]
    public string SourceType { get; set; }

    [JsonPropertyName("skill_name")]
    public string SkillName { get; set; } = "";

    /// <summary>目标账号 id</summary>
    [JsonPropertyName("target_account_id")]
    public long TargetAccountId { get; set; }
}
#endregion

#region 快照序列化合并
/// <summary>角色快照</summary>
[Serializable]
public class CharacterSnapshotDto
{
    /// <summary>
    /// Pre-built as a new CharacterDto, so a snapshot that omits the character key still yields a
    /// non-null Character carrying that type's defaults.
    /// </summary>
    [JsonPropertyName("character")]
    public CharacterDto Character { get; set; } = new CharacterDto();
}
#endregion
