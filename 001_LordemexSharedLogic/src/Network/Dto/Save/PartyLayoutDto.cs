/*
 * Stores one account's party layout as five fixed, nullable position fields, plus a leader
 * character id and an optional active member count.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Save;

[Serializable]
public class PartyLayoutDto
{
    /// <summary>
    /// Equals the number of PositionNCharacterId properties below, so adding or removing a slot
    /// means changing both.
    /// </summary>
    public const int MaximumMembers = 5;

    [JsonPropertyName("id")] public long Id { get; set; }

    [JsonPropertyName("account_id")] public long AccountId { get; set; }

    [JsonPropertyName("leader_character_id")]
    public long LeaderCharacterId { get; set; }

    /// <summary>
    /// Nullable, so a layout may leave the count unset, which is written as JSON null rather than
    /// zero.
    /// </summary>
    [JsonPropertyName("active_member_count")]
    public int? ActiveMemberCount { get; set; }

    [JsonPropertyName("position_1_character_id")]
    public long? Position1CharacterId { get; set; }

    [JsonPropertyName("position_2_character_id")]
    public long? Position2CharacterId { get; set; }

    [JsonPropertyName("position_3_character_id")]
    public long? Position3CharacterId { get; set; }

    [JsonPropertyName("position_4_character_id")]
    public long? Position4CharacterId { get; set; }

    [JsonPropertyName("position_5_character_id")]
    public long? Position5CharacterId { get; set; }

    /// <summary>
    /// System.Text.Json writes this with or without an offset depending on the value's
    /// DateTimeKind.
    /// </summary>
    [JsonPropertyName("last_updated_at")] public DateTime LastUpdatedAt { get; set; }
}
