/*
 * Maps formula ids, compared ordinally, to definitions giving a result type and an optional
 * precision; only the decimal sum carries a precision, of 2.
 */
namespace Lordemex.SharedLogic.ContentProcess;

public sealed record ContentFormulaDefinition(string Id, string Type, int? Precision);

public static class ContentFormulaCatalog
{
    public static readonly IReadOnlyDictionary<string, ContentFormulaDefinition> Definitions = new Dictionary<string, ContentFormulaDefinition>(StringComparer.Ordinal)
    {
        ["content.int_sum"] = new("content.int_sum", "int", null),
        ["content.int_mod"] = new("content.int_mod", "int", null),
        ["content.decimal_sum"] = new("content.decimal_sum", "decimal", 2)
    };
}
