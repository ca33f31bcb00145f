/*
 * Turns a skill render order and optional splice effects into a flat list of timed render events,
 * then releases them as elapsed time advances. Schedule appends on each call and does not reset
 * the clock. Tick adds to the clock and returns every unfired event whose time has been reached,
 * in insertion order, marking each so it is never returned again. Clear drops all events and
 * resets the clock to zero.
 */
using System;
using System.Collections.Generic;
using Lordemex.SharedLogic.BattleProcess.Skill;

namespace Lordemex.SharedLogic.BattleProcess.Visual
{
    public sealed class RenderTimeline
    {
        private readonly List<RenderEvent> _events = new List<RenderEvent>();
        private double _elapsedTime;

        public double ElapsedTime => _elapsedTime;
        public int EventCount => _events.Count;
        /// <summary>
        /// Walks the whole list on each call, so the cost grows with EventCount.
        /// </summary>
        public int PendingCount
        {
            get
            {
                int n = 0;
                foreach (var e in _events)
                    if (!e.Fired) n++;
                return n;
            }
        }

        public void Schedule(SkillRenderOrder renderOrder,
            List<SpliceEntry> splices = null)
        {
            if (renderOrder != null && renderOrder.ParallelChannels.Count > 0)
            {
                foreach (var pc in renderOrder.ParallelChannels)
                {
                    // All events in one parallel channel share this channel's anchor time.
                    double baseTime = pc.TAnchor.Seconds;

                    foreach (var evt in pc.Events)
                    {
                        // Events with no channel name, Unknown type, or a channel name that does
                        // not parse as a RenderChannel (ignoring case) are dropped without
                        // logging.
                        if (string.IsNullOrEmpty(evt.Channel)
                            || evt.Type == RenderEventType.Unknown) continue;

                        if (!Enum.TryParse<RenderChannel>(
                            evt.Channel, ignoreCase: true, out var channel))
                        {
                            continue;
                        }

                        // Params is copied, so adding __id and __bound_to leaves the source
                        // event's dictionary unchanged.
                        var paramsDict = evt.Params != null
                            ? new Dictionary<string, object>(evt.Params)
                            : new Dictionary<string, object>();
                        if (!string.IsNullOrEmpty(evt.Id))
                            paramsDict["__id"] = evt.Id;
                        if (!string.IsNullOrEmpty(evt.BoundTo))
                            paramsDict["__bound_to"] = evt.BoundTo;

                        _events.Add(new RenderEvent
                        {
                            Channel = channel,
                            ScheduledTime = baseTime,
                            TAnchor = pc.TAnchor,
                            EventType = evt.Type,
                            Params = paramsDict,
                        });
                    }
                }
            }

            if (splices != null && splices.Count > 0)
            {
                foreach (var splice in splices)
                {
                    if (splice == null || string.IsNullOrEmpty(splice.EffectName)) continue;

                    // Without a delay the splice fires on the first Tick; a missing anchor or
                    // layer falls back to target_camp_center and above_target.
                    double delay = splice.Delay ?? 0.0;
                    string anchor = string.IsNullOrEmpty(splice.CoordinateAnchor)
                        ? "target_camp_center" : splice.CoordinateAnchor;
                    string zlayer = string.IsNullOrEmpty(splice.ZLayer)
                        ? "above_target" : splice.ZLayer;

                    var spliceParams = new Dictionary<string, object>
                    {
                        ["effect"] = splice.EffectName,
                        ["offset_x"] = splice.OffsetX,
                        ["offset_y"] = splice.OffsetY,
                        ["target"] = anchor,
                        ["z_layer"] = zlayer,
                    };
                    if (!string.IsNullOrEmpty(splice.AssetPath))
                        spliceParams["asset_path"] = splice.AssetPath;
                    // A null, zero or negative fps is left out of the params.
                    if (splice.Fps.HasValue && splice.Fps.Value > 0)
                        spliceParams["fps"] = splice.Fps.Value;

                    _events.Add(new RenderEvent
                    {
                        Channel = RenderChannel.Effect,
                        ScheduledTime = delay,
                        TAnchor = new TimelineAnchor(delay, $"splice@{delay:F2}s"),
                        EventType = RenderEventType.SpawnSplice,
                        Params = spliceParams,
                    });
                }
            }
        }

        public IReadOnlyList<RenderEvent> Tick(double dt)
        {
            // dt is added before checking, so ticks of 0.3 and 0.3 release an event at 0.5 on the
            // second call, when elapsed time is 0.6. A negative dt moves the clock back but never
            // un-fires events.
            _elapsedTime += dt;
            var fired = new List<RenderEvent>();
            foreach (var e in _events)
            {
                if (e.Fired) continue;
                if (e.ScheduledTime <= _elapsedTime)
                {
                    e.Fired = true;
                    fired.Add(e);
                }
            }
            return fired;
        }

        public void Clear()
        {
            _events.Clear();
            _elapsedTime = 0;
        }

        /// <summary>
        /// Throws ArgumentException for empty, frame-based or unparsable text, through
        /// TimelineAnchor.Parse.
        /// </summary>
        public static double ParseTAnchor(string anchor)
            => Visual.TimelineAnchor.Parse(anchor).Seconds;
    }
}
