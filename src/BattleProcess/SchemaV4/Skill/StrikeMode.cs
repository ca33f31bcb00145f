/*
 * Names the strike mode strings used in skill data and checks a given mode against them.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.StatusVisual;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

public static class StrikeMode
{
    public const string Simultaneous = "simultaneous";

    public const string Sequential = "sequential";

    /// <summary>
    /// Single and PerTarget hold the same string as Sequential, so IsValid accepts them too.
    /// </summary>
    public const string Single = "sequential";

    public const string PerTarget = "sequential";

    /// <summary>
    /// Accepts only "simultaneous" and "sequential", case-sensitively; null gives false.
    /// </summary>
    public static bool IsValid(string? mode) => mode is Simultaneous or Sequential;
}
