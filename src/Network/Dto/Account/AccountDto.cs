/*
 * Carries account fields in network payloads, each mapped to a snake_case JSON key by
 * JsonPropertyName. Strings default to empty, and the optional values are nullable.
 */
using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Account
{
    /// <summary>
    /// Lightweight account snapshot for network payloads.
    /// </summary>
    [Serializable]
    public class AccountDto
    {
        [JsonPropertyName("id")]
        public long Id { get; set; }

        [JsonPropertyName("username")]
        public string Username { get; set; } = "";

        [JsonPropertyName("qq")]
        public string Qq { get; set; } = "";

        [JsonPropertyName("activation_code_id")]
        public long ActivationCodeId { get; set; }

        [JsonPropertyName("is_banned")]
        public bool IsBanned { get; set; }

        /// <summary>
        /// Null when no reason is given. IsBanned is a separate flag, and nothing in this type ties
        /// the two together.
        /// </summary>
        [JsonPropertyName("ban_reason")]
        public string? BanReason { get; set; }

        [JsonPropertyName("ban_until")]
        public DateTime? BanUntil { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonPropertyName("last_login_at")]
        public DateTime? LastLoginAt { get; set; }

        /// <summary>
        /// Nullable like the other optional timestamps. Only CreatedAt always holds a value.
        /// </summary>
        [JsonPropertyName("deleted_at")]
        public DateTime? DeletedAt { get; set; }
    }
}
