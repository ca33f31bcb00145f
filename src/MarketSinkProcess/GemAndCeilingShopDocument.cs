/*
 * Bundles the market-sink settings into one document: the core gem list, the synthesis curve and
 * the ceiling-shop config. Each new document builds fresh default instances of all three.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MarketSinkProcess;

public sealed class GemAndCeilingShopDocument
{
    public string SchemaVersion { get; set; } = "1.0.0";
    public string DomainKey { get; set; } = "market_sinks";
    public List<CoreGemDefinition> CoreGemIds { get; set; } = EightGemSynthesisRules.CreateDefaultCoreGems();
    public List<GemSynthesisGradeRule> SynthesisCurve { get; set; } = EightGemSynthesisRules.CreateDefaultSynthesisCurve();
    public DynamicCeilingShopConfig DynamicCeilingShop { get; set; } = new DynamicCeilingShopConfig();
}
