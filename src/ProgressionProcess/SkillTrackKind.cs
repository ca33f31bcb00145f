/*
 * Skill track kinds are written to JSON as names. Zero, which is the default, matches neither
 * kind.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ProgressionProcess;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum SkillTrackKind
{
    TrackA_CharacterIndependent = 1,
    TrackB_AccountShared = 2
}
