/*
 * Reply to a password change, reporting only whether it succeeded.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Auth
{
    [Serializable]
    public class ChangePasswordResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }
    }
}
