/*
 * Reply to an activation bind request, carrying only a success flag.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Auth
{
    [Serializable]
    public class BindActivationResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }
    }
}
