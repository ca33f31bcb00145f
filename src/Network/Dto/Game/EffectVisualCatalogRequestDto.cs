/*
 * Request body with one optional string under "client_hash".
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary><see cref="ClientHash"/> 为客户端快照哈希。</summary>
public sealed class EffectVisualCatalogRequestDto
{
    [JsonPropertyName("client_hash")]
    public string? ClientHash { get; set; }
}
