using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.EconomyProcess;

namespace Lordemex.SharedLogic.JsonProcess;

/// <summary>
/// 经济产出蓝图文档：物品价表、68 项独立玩法、等级闸、通用惊喜转盘与三阶藏宝图。
/// 行可写成紧凑元组或对象，由 EconomyProcess 中的 converter 读写。
/// </summary>
public sealed class EconomyBlueprintDocument
{
    /// <summary>
    /// Lists start empty, so a key missing from the JSON leaves an empty list. An explicit null in
    /// the JSON would set the list to null.
    /// </summary>
    [JsonPropertyName("items")]
    public List<BlueprintItemDef> Items { get; set; } = new();

    /// <summary>
    /// The JSON key is the short "gp". Renaming the property does not change it, but changing the
    /// attribute breaks existing files.
    /// </summary>
    [JsonPropertyName("gp")]
    public List<BlueprintGameplayEntry> Gp { get; set; } = new();

    [JsonPropertyName("gates")]
    public List<BlueprintLevelGate> Gates { get; set; } = new();

    [JsonPropertyName("universal_wheel")]
    public List<BlueprintUniversalWheelEntry> UniversalWheel { get; set; } = new();

    [JsonPropertyName("map_chain")]
    public List<BlueprintMapChainEntry> MapChain { get; set; } = new();
}

/// <summary>[Name, Price, Rare]；Price 以万为单位。</summary>
[JsonConverter(typeof(BlueprintItemDefConverter))]
public sealed class BlueprintItemDef
{
    public string Name { get; set; } = string.Empty;
    public double Price { get; set; }
    public int Rare { get; set; }
}

/// <summary>[Layer, ItemIdx, Qty]；Layer 2 为 E 专属王牌层。</summary>
[JsonConverter(typeof(BlueprintDropEntryConverter))]
public sealed class BlueprintDropEntry
{
    public int Layer { get; set; }
    public int ItemIdx { get; set; }
    public double Qty { get; set; }
}

/// <summary>等级闸：低难与高难时薪（万/H）。</summary>
public sealed class BlueprintLevelGate
{
    [JsonPropertyName("code")]
    public string Code { get; set; } = string.Empty;

    /// <summary>
    /// Key names are matched as spelled here, so "hLow" and "hHigh" must keep their mixed case.
    /// </summary>
    [JsonPropertyName("hLow")]
    public double HLow { get; set; }

    [JsonPropertyName("hHigh")]
    public double HHigh { get; set; }
}

/// <summary>[ItemIdx, Pct, Contrib, IsSurprise, Note]。</summary>
[JsonConverter(typeof(BlueprintUniversalWheelEntryConverter))]
public sealed class BlueprintUniversalWheelEntry
{
    public int ItemIdx { get; set; }
    public double Pct { get; set; }
    public double Contrib { get; set; }
    public int IsSurprise { get; set; }
    public string Note { get; set; } = string.Empty;
}

/// <summary>一张藏宝图：Val 为标定期望（万），Rows 为其掉落行。</summary>
public sealed class BlueprintMapChainEntry
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("val")]
    public double Val { get; set; }

    [JsonPropertyName("rows")]
    public List<BlueprintMapChainRow> Rows { get; set; } = new();
}

/// <summary>[ItemIdx, Pct, Contrib]。</summary>
[JsonConverter(typeof(BlueprintMapChainRowConverter))]
public sealed class BlueprintMapChainRow
{
    public int ItemIdx { get; set; }
    public double Pct { get; set; }
    public double Contrib { get; set; }
}

/// <summary>[ItemIdx, Qty]。</summary>
[JsonConverter(typeof(BlueprintLinglongEntryConverter))]
public sealed class BlueprintLinglongEntry
{
    public int ItemIdx { get; set; }
    public double Qty { get; set; }
}
