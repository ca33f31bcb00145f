/*
 * Data shapes for battle settlement results and the three exchanges built around them: fetching
 * pending settlements, acknowledging one, and confirming a revive choice after defeat.
 * BattleSettlementSummaryDto is the central payload. Loot, member, pet, capture, durability and
 * revive-option lists hang off it, and each of the three responses can carry it back in its
 * Settlement property. The ack and confirm requests name a settlement by its BattleId string. The
 * classes hold only properties and initial values, with no logic.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class BattleSettlementSummaryDto
{
    public string BattleId { get; set; } = string.Empty;
    public bool IsVictory { get; set; }
    public int BattleType { get; set; }
    public string Outcome { get; set; } = string.Empty;
    public bool IsExemptPenalty { get; set; }
    public string EndReason { get; set; } = string.Empty;

    public string? ExemptReason { get; set; }

    public bool IsWipe { get; set; }
    public bool NeedsRevivePrompt { get; set; }
    public long TotalExp { get; set; }
    public long TotalSilver { get; set; }
    public long SilverLostTotal { get; set; }
    /// <summary>
    /// A newly constructed summary points at scene 1125, position 29,28 until a producer overwrites
    /// these values. The default OptionId in ConfirmDefeatReviveRequestDto also ends in 1125.
    /// </summary>
    public int ReviveTargetSceneId { get; set; } = 1125;
    public int ReviveTargetX { get; set; } = 29;
    public int ReviveTargetY { get; set; } = 28;
    /// <summary>
    /// Each list starts empty rather than null, so a freshly built summary can be appended to
    /// directly.
    /// </summary>
    public List<BattleSettlementLootItemDto> LootItems { get; set; } = [];
    public List<BattleSettlementMemberChangeDto> MemberChanges { get; set; } = [];
    public List<BattleSettlementPetChangeDto> PetChanges { get; set; } = [];
    public List<BattleSettlementCapturedPetDto> CapturedPets { get; set; } = [];
    public List<BattleSettlementDurabilityDto> DurabilityChanges { get; set; } = [];
    public List<string> PenaltyMessages { get; set; } = [];
    /// <summary>
    /// Each option's OptionId is the string that ConfirmDefeatReviveRequestDto.OptionId and
    /// ReviveSelectedOptionId carry.
    /// </summary>
    public List<BattleSettlementReviveOptionDto> ReviveOptions { get; set; } = [];
    public string? ReviveSelectedOptionId { get; set; }
    public string? RevivePromptTitle { get; set; }
    public string? RevivePromptMessage { get; set; }
    public bool Acked { get; set; }
    public bool ReviveConfirmed { get; set; }

    /// <summary>
    /// A plain int with no enum here. The same number is repeated on the fetch, ack and confirm
    /// responses.
    /// </summary>
    public int SettlementStatus { get; set; }

    /// <summary>Unix 毫秒。</summary>
    public long SettledAtUnixMs { get; set; }

    /// <summary>
    /// Omitted from JSON while false. A payload that lacks it reads back as false, so only true is
    /// ever visible on the wire.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool ContentRewardSummaryApplied { get; set; }
}

public sealed class BattleSettlementLootItemDto
{
    public int ItemId { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Count { get; set; }
    public bool IntoOverflow { get; set; }
    public long Uid { get; set; }
    public string? Source { get; set; }
}

public sealed class BattleSettlementMemberChangeDto
{
    public long CharacterId { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Level { get; set; }
    public bool Died { get; set; }
    public long ExpBefore { get; set; }
    public long ExpAfter { get; set; }
    public long ExpGained { get; set; }
    public long SilverLost { get; set; }
    public int HpBefore { get; set; }
    public int HpAfter { get; set; }
    public int HpCapBefore { get; set; }
    public int HpCapAfter { get; set; }
    public int MaxHp { get; set; }
    public string? DroppedItemName { get; set; }
    public int DroppedItemCount { get; set; }
    public int DroppedItemId { get; set; }
    public bool LevelUp { get; set; }
    public bool ExemptFromDeathPenalty { get; set; }
    public string? ExemptReason { get; set; }
    public long ExpLost { get; set; }
}

public sealed class BattleSettlementPetChangeDto
{
    public long PetId { get; set; }
    public long OwnerCharacterId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Kind { get; set; } = string.Empty;
    public int Level { get; set; }
    public bool Died { get; set; }
    public long ExpGained { get; set; }
    public long ExpBefore { get; set; }
    public long ExpAfter { get; set; }
    public int LifespanBefore { get; set; }
    public int LifespanAfter { get; set; }
    public int LoyaltyBefore { get; set; }
    public int LoyaltyAfter { get; set; }
}

public sealed class BattleSettlementCapturedPetDto
{
    public long PetId { get; set; }
    public long CapturerCharacterId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public int Level { get; set; }
    public bool StoredInWarehouse { get; set; }
    public int StoragePageIndex { get; set; }
}

public sealed class BattleSettlementDurabilityDto
{
    public long CharacterId { get; set; }
    public long EquipUid { get; set; }
    public int ItemId { get; set; }
    public int Slot { get; set; }
    public bool IsLingShi { get; set; }
    /// <summary>
    /// Durability is a double, unlike the integer HP and level fields.
    /// </summary>
    public double DurabilityBefore { get; set; }
    public double DurabilityAfter { get; set; }
    public bool Broken { get; set; }
    public bool UnequippedToBag { get; set; }
    public bool LeftOnBodyBagFull { get; set; }
    public string ItemName { get; set; } = string.Empty;
}

public sealed class BattleSettlementReviveOptionDto
{
    public string OptionId { get; set; } = string.Empty;
    public int TargetSceneId { get; set; }
    public int TargetX { get; set; }
    public int TargetY { get; set; }
    public bool IsDefault { get; set; }
    public string Label { get; set; } = string.Empty;
}

public sealed class GetLatestPendingSettlementRequestDto
{
    /// <summary>
    /// Nullable, unlike the BattleId of the ack and confirm requests, so this request may be sent
    /// without naming a battle.
    /// </summary>
    public string? BattleId { get; set; }
}

public sealed class GetLatestPendingSettlementResponseDto
{
    public bool Success { get; set; }
    public string? Reason { get; set; }
    /// <summary>
    /// The response has both a single Settlement and the PendingSettlements list, so a receiver can
    /// get one item, a collection, or both.
    /// </summary>
    public BattleSettlementSummaryDto? Settlement { get; set; }

    public int SettlementStatus { get; set; }

    public List<BattleSettlementSummaryDto> PendingSettlements { get; set; } = [];
}

public sealed class AckBattleSettlementRequestDto
{
    public string BattleId { get; set; } = string.Empty;
}

public sealed class AckBattleSettlementResponseDto
{
    public bool Success { get; set; }
    public string BattleId { get; set; } = string.Empty;
    public string? Reason { get; set; }
    public int SettlementStatus { get; set; }
    public BattleSettlementSummaryDto? Settlement { get; set; }
}

public sealed class ConfirmDefeatReviveRequestDto
{
    public string BattleId { get; set; } = string.Empty;
    /// <summary>
    /// Applies whenever a caller builds the request without setting OptionId.
    /// </summary>
    public string OptionId { get; set; } = "reincarnation_1125";
}

public sealed class ConfirmDefeatReviveResponseDto
{
    public bool Success { get; set; }
    public string BattleId { get; set; } = string.Empty;
    public string? Reason { get; set; }
    public string? SelectedOptionId { get; set; }

    public int SettlementStatus { get; set; }

    public bool AlreadyConfirmed { get; set; }
    /// <summary>
    /// The type is written fully qualified because it lives in the Dialogue DTO namespace, which
    /// this file does not import.
    /// </summary>
    public Lordemex.SharedLogic.Network.Dto.Dialogue.TeleportEventDto? Teleport { get; set; }
    public BattleSettlementSummaryDto? Settlement { get; set; }
}
