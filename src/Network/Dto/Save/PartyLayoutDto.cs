/*
 * Describes one account's party arrangement as a leader id plus five fixed, nullable position
 * slots, where a null slot means no member there. ActiveMemberCount is nullable, so a payload
 * without it deserializes to null rather than zero, which keeps "not sent" apart from an empty
 * party.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

/// <summary>
/// 队伍编排数据传输对象
/// 用于网络传输队伍成员和队长的编排信息
/// </summary>
[Serializable]
public class PartyLayoutDto
{
    /// <summary>
    /// Matches the five Position properties below; changing this value alone adds or removes no
    /// slot, since each position is its own JSON field.
    /// </summary>
    public const int MaximumMembers = 5;

    /// <summary>主键ID</summary>
    [JsonPropertyName("id")]
    public long Id { get; set; }

    /// <summary>账户ID</summary>
    [JsonPropertyName("account_id")]
    public long AccountId { get; set; }

    /// <summary>队长角色ID</summary>
    [JsonPropertyName("leader_character_id")]
    public long LeaderCharacterId { get; set; }

    /// <summary>活跃队员数；不能把队长和 None 填充格误判为成员。</summary>
    [JsonPropertyName("active_member_count")]
    public int? ActiveMemberCount { get; set; }
    /// <summary>位置1角色ID，允许为空表示该位置无队员</summary>
    [JsonPropertyName("position_1_character_id")]
    public long? Position1CharacterId { get; set; }

    /// <summary>位置2角色ID，允许为空表示该位置无队员</summary>
    [JsonPropertyName("position_2_character_id")]
    public long? Position2CharacterId { get; set; }

    /// <summary>位置3角色ID，允许为空表示该位置无队员</summary>
    [JsonPropertyName("position_3_character_id")]
    public long? Position3CharacterId { get; set; }

    /// <summary>位置4角色ID，允许为空表示该位置无队员</summary>
    [JsonPropertyName("position_4_character_id")]
    public long? Position4CharacterId { get; set; }

    /// <summary>位置5角色ID，允许为空表示该位置无队员</summary>
    [JsonPropertyName("position_5_character_id")]
    public long? Position5CharacterId { get; set; }

    /// <summary>最后更新时间</summary>
    [JsonPropertyName("last_updated_at")]
    public DateTime LastUpdatedAt { get; set; }
}
