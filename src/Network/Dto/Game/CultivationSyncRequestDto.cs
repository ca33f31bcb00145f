/*
 * Requests a cultivation sync for the account given by target_account_id.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>修炼同步请求</summary>
public sealed class CultivationSyncRequestDto
{
    [JsonPropertyName("target_account_id")]
    public long TargetAccountId { get; set; }
}
