/*
 * Request to resume a session by sending its token under session_token.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Auth
{
    [Serializable]
    public class ReconnectRequestDto
    {
        [JsonPropertyName("session_token")]
        public string SessionToken { get; set; } = "";
    }
}
