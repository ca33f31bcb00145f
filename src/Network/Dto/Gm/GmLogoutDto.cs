/*
 * GM logout messages: the request has no fields, and the response reports only a success flag.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Gm;

[Serializable]
public class GmLogoutRequestDto
{
}

[Serializable]
public class GmLogoutResponseDto
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }
}
