/*
 * RenderChannel counts from 0 and shares its first four names and numbers with PlayerKind. After
 * those the two part: Resource is 4 here but 5 in PlayerKind, where StatusIcon takes 4.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Visual;

public enum RenderChannel
{
    Animation,
    Sound,
    Effect,
    FloatText,
    Resource
}

/// <summary>
/// Members are declared out of numeric order and leave gaps, so 5, 6, 10, 11, 14, 15 and 17 have no
/// name. Casting one of those numbers yields a value with no member name. JSON goes through
/// RenderEventTypeJsonConverter.
/// </summary>
[JsonConverter(typeof(RenderEventTypeJsonConverter))]
public enum RenderEventType
{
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
