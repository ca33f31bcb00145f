/*
 * Carries a battle identifier as the JSON field battle_id, empty by default.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Content;

public sealed class ContentBattleContinuePushDto
{
    [JsonPropertyName("battle_id")]
    public string BattleId { get; set; } = "";
}
