/*
 * Defines the JSON shapes of a battle event stream. Each BattleEvent carries an id, a type string,
 * a wait strategy and a free-form field bag, plus an optional context that ties it to a stream, an
 * action and an effect batch. BattleResultReference holds the same three keys plus an event id, so
 * a result can point at one event.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Stream
{
    public class BattleEvent
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; } = string.Empty;

        /// <summary>
        /// Keeps "block_until_anim_end" when the JSON has no wait_strategy key.
        /// </summary>
        [JsonPropertyName("wait_strategy")]
        public string WaitStrategy { get; set; } = "block_until_anim_end";

        [JsonPropertyName("fields")]
        public Dictionary<string, object> Fields { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Left out of written JSON when null; the wait_* properties below carry no ignore
        /// condition, so they follow the serializer options.
        /// </summary>
        [JsonPropertyName("context")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public BattleEventContext Context { get; set; }

        [JsonPropertyName("wait_phase_actor")]
        public string WaitPhaseActor { get; set; }

        [JsonPropertyName("wait_phase_name")]
        public string WaitPhaseName { get; set; }

        [JsonPropertyName("wait_event_id")]
        public int? WaitEventId { get; set; }
    }

    public sealed record BattleEventContext
    {
        [JsonPropertyName("stream_id")]
        public string StreamId { get; init; } = "";

        [JsonPropertyName("action_id")]
        public int? ActionId { get; init; }

        [JsonPropertyName("effect_batch_id")]
        public int? EffectBatchId { get; init; }
    }

    public sealed record BattleResultReference
    {
        [JsonPropertyName("stream_id")]
        public string StreamId { get; init; } = "";

        [JsonPropertyName("action_id")]
        public int? ActionId { get; init; }

        [JsonPropertyName("effect_batch_id")]
        public int? EffectBatchId { get; init; }

        [JsonPropertyName("event_id")]
        public int? EventId { get; init; }
    }
}
