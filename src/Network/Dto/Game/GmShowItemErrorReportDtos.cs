/*
 * Request for granting an item by id to a target account, and an empty request for the grantable
 * id list.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class GrantRawItemRequestDto
{
    [JsonPropertyName("target_account_id")]
    public long TargetAccountId { get; set; }

    [JsonPropertyName("item_id")]
    public int ItemId { get; set; }

    /// <summary>
    /// Defaults to 1 when "count" is omitted.
    /// </summary>
    [JsonPropertyName("count")]
    public int Count { get; set; } = 1;

    [JsonPropertyName("instance_json")]
    public string? InstanceJson { get; set; }
}

/// <summary>
/// Has no properties, so it serializes as an empty JSON object.
/// </summary>
public sealed class GrantableItemIdsRequestDto
{
}
