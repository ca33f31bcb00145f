/*
 * Per-request and per-minute limits for runtime queries, with defaults, plus per-kind key caps
 * looked up by name.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    [Serializable]
    public sealed class RuntimeQueryLimitsDto
    {
        [JsonPropertyName("max_keys_per_request")]
        public int MaxKeysPerRequest { get; set; } = 20;
        [JsonPropertyName("max_actions_per_request")]
        public int MaxActionsPerRequest { get; set; } = 4;
        [JsonPropertyName("resolve_max_keys_per_minute")]
        public int ResolveMaxKeysPerMinute { get; set; } = 60;
        /// <summary>
        /// The case-insensitive comparer applies only to this initial instance. A dictionary
        /// assigned through the setter keeps whatever comparer it was built with.
        /// </summary>
        [JsonPropertyName("max_keys_by_kind")]
        public Dictionary<string, int> MaxKeysByKind { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    }
}
