/*
 * JSON contracts for item actions: discarding, depositing, selling, locking, using, tooltip
 * scoring and automatic healing. Requests that target one item wrap an ItemSlotRefDto, which is
 * created up front, so Slot is non-null when the JSON omits it. The auto-heal response gathers the
 * outcome: the consumed items and a HealResultDto with amounts and totals. It can also carry
 * refreshed storage, character and pet state.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class ItemDiscardRequestDto
{
    [JsonPropertyName("slot")]
    public ItemSlotRefDto Slot { get; set; } = new();

    /// <summary>
    /// Defaults to -1 rather than 0 when count is absent, so an omitted count can be told apart
    /// from an explicit zero.
    /// </summary>
    [JsonPropertyName("count")]
    public int Count { get; set; } = -1;
}

public sealed class ItemDepositAllRequestDto
{
    /// <summary>旧服 [storage_wz.php]：action=save, value=packid；0 存入全部背包，其余存入指定背包。</summary>
    [JsonPropertyName("bag_index")]
    public int BagIndex { get; set; }
}

public sealed class ItemSellBagRequestDto
{
    /// <summary>旧服 [storage_wz.php]：action=sell, value=packid；0 出售全部背包物品。</summary>
    [JsonPropertyName("bag_index")]
    public int BagIndex { get; set; }
}

public sealed class ItemToggleLockRequestDto
{
    [JsonPropertyName("slot")]
    public ItemSlotRefDto Slot { get; set; } = new();
}

/// <summary>
/// Uid, Page, Slot and Source have no JsonPropertyName, so their JSON names follow the serializer's
/// naming policy, unlike most DTOs in this file.
/// </summary>
public sealed class ItemTooltipScoreRequestDto
{
    /// <summary>
    /// 仅 source == "inventory" 时使用，对应 [game/ggetequip.php] action=23。
    /// </summary>
    public long Uid { get; set; }

    public int Page { get; set; }

    /// <summary>
    /// 仅 source == "inventory" 时使用，对应 [game/ggetequip.php] slot。
    /// </summary>
    public int Slot { get; set; }

    /// <summary>
    /// 物品来源：
    /// equip = 佩戴装备（t=6）
    /// storage = 仓库（t=7）
    /// bag = 背包（t=8）
    /// inventory = 角色物品 AJAX 查看（action=23 / say==3 走 GetTinyJsTooltipInfo）
    /// </summary>
    public string Source { get; set; } = "";
}

public sealed class ItemTooltipScoreResponseDto
{
    /// <summary>
    /// Also lacks JsonPropertyName attributes; Score reads 0 and ScoreColor null when absent.
    /// </summary>
    public bool Success { get; set; }

    /// <summary>
    /// 客户端 equipdata.props / TooltipComponent.score 的目标值。
    /// </summary>
    public int Score { get; set; }

    /// <summary>换算出的 ColorObject 可用 key。为空时不做特殊处理。</summary>
    public string? ScoreColor { get; set; }

    /// <summary>失败或不可评分时的原因。</summary>
    public string? Reason { get; set; }
}

/// <summary>
/// Nine integer fields that each read 0 when absent; LeaderId is 64-bit, while every amount and
/// total is a 32-bit int.
/// </summary>
public sealed class HealResultDto
{
    [JsonPropertyName("leader_id")]
    public long LeaderId { get; set; }

    [JsonPropertyName("hp_healed")]
    public int HpHealed { get; set; }

    [JsonPropertyName("mp_healed")]
    public int MpHealed { get; set; }

    [JsonPropertyName("hurt_healed")]
    public int HurtHealed { get; set; }

    [JsonPropertyName("hp")]
    public int Hp { get; set; }

    [JsonPropertyName("mp")]
    public int Mp { get; set; }

    [JsonPropertyName("hp_cap")]
    public int HpCap { get; set; }

    [JsonPropertyName("max_hp")]
    public int MaxHp { get; set; }

    [JsonPropertyName("max_mp")]
    public int MaxMp { get; set; }
}

public sealed class ItemUseRequestDto
{
    [JsonPropertyName("slot")]
    public ItemSlotRefDto Slot { get; set; } = new();
}

/// <summary>
/// Channel defaults to hp and Target to leader, so an empty JSON object asks for the leader/hp
/// case.
/// </summary>
public sealed class ItemAutoHealRequestDto
{
    /// <summary>hp = 气血恢复（action=4 / ri）；mp = 法力恢复（action=11 / ra）。</summary>
    [JsonPropertyName("channel")]
    public string Channel { get; set; } = "hp";

    /// <summary>
    /// 恢复目标：
    /// leader         = 气血/法力最少角色（currenthp/currentmp，said=0）；
    /// room           = 队伍最少角色（currenthproom/currentmproom，said=1）；
    /// limit_leader   = 气血/法力最少角色，限制物品（currenthpp/currentmpp，said=2）；
    /// limit_room     = 队伍最少角色，限制物品（currenthpproom/currentmpproom，said=3）；
    /// pet            = 出战宠物气血（petinfo5，petcheck）；
    /// default        = 恢复队伍所有角色。
    /// </summary>
    [JsonPropertyName("target")]
    public string Target { get; set; } = "leader";
}

public sealed class ItemAutoHealResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    /// <summary>
    /// Consumed starts as an empty list and stays non-null when omitted; Heal, State, Character,
    /// Characters and Pets remain null unless sent.
    /// </summary>
    [JsonPropertyName("consumed")]
    public List<AutoHealConsumedDto> Consumed { get; set; } = new();

    [JsonPropertyName("heal")]
    public HealResultDto? Heal { get; set; }

    [JsonPropertyName("state")]
    public ItemStorageStateDto? State { get; set; }

    [JsonPropertyName("character")]
    public CharacterDto? Character { get; set; }
    [JsonPropertyName("characters")]
    public List<CharacterDto>? Characters { get; set; }
    [JsonPropertyName("pets")]
    public List<AutoHealPetDto>? Pets { get; set; }
}
