/*
 * Defines the data shapes for gems and synthesis steps: a core gem with its stat and base silver
 * price, and a rule giving counts and costs per target grade.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MarketSinkProcess;

public sealed class CoreGemDefinition
{
    public int TemplateId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string StatKey { get; set; } = string.Empty;
    public int StatPerGrade { get; set; }
    public long Base7DaySilverPrice { get; set; } = 60000L;
}

public sealed class GemSynthesisGradeRule
{
    public int TargetGrade { get; set; }
    /// <summary>
    /// Defaults to two main gems per step unless a rule sets another count.
    /// </summary>
    public int MainGemCount { get; set; } = 2;
    public int SubGemCount { get; set; }
    public int StaminaCost { get; set; }
    public long SilverCost { get; set; }
}
