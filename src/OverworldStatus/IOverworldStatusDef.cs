/*
 * Read-only contract for a world-map status definition: identity and display text, polarity,
 * duration and stacking rules, dispel tags, an optional exclusive group, source, scope, and text
 * keys for apply, warning and expiry.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.OverworldStatus;

/// <summary>大地图状态定义（SO/静态表映射）。</summary>
public interface IOverworldStatusDef
{
    int StatusId { get; }
    string Name { get; }
    string IconRef { get; }
    string Description { get; }
    StatusPolarity Polarity { get; }
    StatusDurationModel DurationModel { get; }
    /// <summary>
    /// Read together with DurationModel, since only the Timed model implies a countdown.
    /// </summary>
    int DefaultDurationSec { get; }
    StatusStacking Stacking { get; }
    int MaxStacks { get; }
    string[] DispelTags { get; }
    /// <summary>
    /// This is the only nullable string here, so implementations may leave it unset.
    /// </summary>
    string? ExclusiveGroup { get; }
    StatusSource Source { get; }
    StatusScope Scope { get; }
    int WarnBeforeSec { get; }
    string ApplyTextKey { get; }
    string WarnTextKey { get; }
    string ExpireTextKey { get; }
}
