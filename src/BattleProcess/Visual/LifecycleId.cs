/*
 * Names a lifecycle event by an entity reference and an event id, parsed from "event" or
 * "entity.event". Parse throws FormatException on malformed text or an entity reference outside
 * its fixed set, and TryParse turns that into false with None. Equality and hashing use only the
 * reference and event id, never RawText.
 */
namespace Lordemex.SharedLogic.BattleProcess.Visual
{
    public readonly struct LifecycleId : System.IEquatable<LifecycleId>
    {
        public string EntityRef { get; }
        public string EventId { get; }
        public string RawText { get; }
        /// <summary>
        /// Depends only on EventId. Both None and whitespace-only input give an empty id.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(EventId);

        public static LifecycleId None => new LifecycleId(string.Empty, string.Empty, string.Empty);

        public LifecycleId(string entityRef, string eventId, string rawText)
        {
            EntityRef = entityRef ?? string.Empty;
            EventId = eventId ?? string.Empty;
            RawText = rawText ?? string.Empty;
        }

        /// <summary>
        /// Splits at the first dot, so "target.a.b" gives event "a.b", while ".x" or "x." throws.
        /// Bare "hit" becomes self.hit. In the dotted case RawText keeps the untrimmed input.
        /// </summary>
        public static LifecycleId Parse(string raw)
        {
            if (string.IsNullOrEmpty(raw))
                return None;

            var trimmed = raw.Trim();
            var dot = trimmed.IndexOf('.');
            if (dot < 0)
                return new LifecycleId("self", trimmed, trimmed);

            var entityRef = trimmed.Substring(0, dot);
            var eventId = trimmed.Substring(dot + 1);
            if (string.IsNullOrEmpty(entityRef) || string.IsNullOrEmpty(eventId))
                throw new System.FormatException($"LifecycleId '{raw}' 格式非法 · 期望 'event' 或 'entity.event'");

            if (entityRef != "self" && entityRef != "caster" && entityRef != "target" && entityRef != "target_first" && entityRef != "external")
            {
                throw new System.FormatException($"LifecycleId '{raw}' entity_ref '{entityRef}' 非法 · 必沿 self/caster/target/target_first/external");
            }

            return new LifecycleId(entityRef, eventId, raw);
        }

        public static bool TryParse(string raw, out LifecycleId result)
        {
            try
            {
                result = Parse(raw);
                return true;
            }
            catch (System.FormatException)
            {
                result = None;
                return false;
            }
        }

        public bool Equals(LifecycleId other) => EntityRef == other.EntityRef && EventId == other.EventId;
        public override bool Equals(object? obj) => obj is LifecycleId other && Equals(other);
        public override int GetHashCode() => System.HashCode.Combine(EntityRef, EventId);
        /// <summary>
        /// Prints the normalized form, so a parsed "hit" shows as "self.hit" rather than RawText.
        /// </summary>
        public override string ToString() => IsEmpty ? "<none>" : EntityRef + "." + EventId;

        public static bool operator ==(LifecycleId a, LifecycleId b) => a.Equals(b);
        public static bool operator !=(LifecycleId a, LifecycleId b) => !a.Equals(b);
    }
}
