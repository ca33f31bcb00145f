/*
 * Builds the PlayKnockback effect step from a record whose fields are all optional. The parameter
 * map holds only the fields that carry a value, so an all-default record yields a step with an
 * empty map.
 */
using System.Collections.Generic;
using System.Text.Json;
using static Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill.EffectAuthor;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// <c>PlayKnockback(VelocityX?, VelocityY?, DistancePx?, Frames?, MaxCollisions?, ExclusiveSec?, DeathParam?)</c>。
/// </summary>
public sealed record PlayKnockbackStep(
    string VelocityX = null,
    string VelocityY = null,
    double DistancePx = 0,
    double Frames = 0,
    double MaxCollisions = 0,
    double ExclusiveSec = 0,
    string DeathParam = null)
    : EffectAuthor
{
    public override EffectStep ToStep()
    {
        var p = new Dictionary<string, JsonElement>();
        // String fields are passed through as given, and null or empty means the key is omitted.
        if (!string.IsNullOrEmpty(VelocityX)) p["velocity_x"] = J(VelocityX);
        if (!string.IsNullOrEmpty(VelocityY)) p["velocity_y"] = J(VelocityY);
        if (!string.IsNullOrEmpty(DeathParam)) p["death_param"] = J(DeathParam);
        // Numeric fields count as unset at exactly 0, so an explicit 0 cannot be sent. For
        // example, Frames = 0 drops frames, while Frames = 0.5 writes it.
        if (DistancePx != 0) p["distance_px"] = J(DistancePx);
        if (Frames != 0) p["frames"] = J(Frames);
        if (MaxCollisions != 0) p["max_collisions"] = J(MaxCollisions);
        if (ExclusiveSec != 0) p["exclusive_sec"] = J(ExclusiveSec);
        return Step("PlayKnockback", p);
    }
}
