/*
 * Defines one scheduled render event and a JSON converter that reads and writes RenderEventType as
 * lower snake_case names and rejects numeric values.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Skill;

namespace Lordemex.SharedLogic.BattleProcess.Visual
{
    public sealed class RenderEvent
    {
        public RenderChannel Channel { get; init; }
        public double ScheduledTime { get; init; }
        public TimelineAnchor TAnchor { get; init; } = TimelineAnchor.Zero;
        public RenderEventType EventType { get; init; } = RenderEventType.Unknown;
        public IReadOnlyDictionary<string, object> Params { get; init; }
            = new Dictionary<string, object>();
        /// <summary>
        /// The only settable member; RenderTimeline.Tick sets it when the event's time is reached,
        /// so the event is returned once.
        /// </summary>
        public bool Fired { get; set; }
    }

    public class RenderEventTypeJsonConverter : JsonStringEnumConverter<RenderEventType>
    {
        public RenderEventTypeJsonConverter()
            : base(JsonNamingPolicy.SnakeCaseLower, allowIntegerValues: false)
        {
        }
    }
}
