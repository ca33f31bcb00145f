using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Gm;

/// <summary>
/// GM 登出请求 DTO
/// </summary>
[Serializable]
public class GmLogoutRequestDto
{
    // 空请求体
}

/// <summary>
/// GM 登出响应 DTO
/// </summary>
[Serializable]
public class GmLogoutResponseDto
{
    /// <summary>
    /// Defaults to false, so a reply that leaves this field out reads as a failed logout.
    /// </summary>
    [JsonPropertyName("success")]
    public bool Success { get; set; }
}
