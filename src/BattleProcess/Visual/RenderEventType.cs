/*
 * Lists render event types with explicit, non-contiguous numbers, and names a custom JSON
 * converter for serialization.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Visual;

/// <summary>
/// 渲染事件类型。
/// </summary>
[JsonConverter(typeof(RenderEventTypeJsonConverter))]
public enum RenderEventType
{
    /// <summary>
    /// Source order differs from numeric order, and several numbers are skipped, so keep each value
    /// exactly as written.
    /// </summary>
    Unknown = 0,
    SwitchAction = 1,
    StartShake = 2,
    PlaySfx = 3,
    SpawnSplice = 4,
    FloatDamage = 7,
    FloatRebound = 8,
    FloatHeal = 12,
    ApplyDamage = 9,
    ApplyHeal = 13,
    StartKnockback = 16,
    SelfDestruct = 18,
    EnableDodge = 19
}
