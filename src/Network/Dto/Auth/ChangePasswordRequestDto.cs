/*
 * Body of a password change request holding the old and new passwords. Each defaults to an empty
 * string when its key is missing.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Auth
{
    [Serializable]
    public class ChangePasswordRequestDto
    {
        [JsonPropertyName("old_password")]
        public string OldPassword { get; set; } = "";

        [JsonPropertyName("new_password")]
        public string NewPassword { get; set; } = "";
    }
}
