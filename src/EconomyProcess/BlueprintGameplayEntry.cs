/*
 * Holds one gameplay row of the blueprint as a plain property bag that System.Text.Json fills
 * through the short JSON key on each property, with no logic of its own. String and list
 * properties start non-null, so a row that lacks those keys still deserializes to empty values.
 * The cap and reward-table properties are nullable and stay null when their keys are absent.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.JsonProcess;

namespace Lordemex.SharedLogic.EconomyProcess;

public sealed class BlueprintGameplayEntry
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("ch")]
    public int Ch { get; set; }

    [JsonPropertyName("mg")]
    public int Mg { get; set; }

    [JsonPropertyName("b")]
    public string B { get; set; } = string.Empty;

    [JsonPropertyName("n")]
    public string N { get; set; } = string.Empty;

    [JsonPropertyName("src")]
    public string Src { get; set; } = string.Empty;

    [JsonPropertyName("u")]
    public string U { get; set; } = string.Empty;

    [JsonPropertyName("f")]
    public string F { get; set; } = string.Empty;

    [JsonPropertyName("sd")]
    public string Sd { get; set; } = string.Empty;

    [JsonPropertyName("rd")]
    public string Rd { get; set; } = string.Empty;

    [JsonPropertyName("ex")]
    public string Ex { get; set; } = string.Empty;

    [JsonPropertyName("k")]
    public string K { get; set; } = string.Empty;

    [JsonPropertyName("v")]
    public List<double> V { get; set; } = new();

    [JsonPropertyName("rv")]
    public List<double> Rv { get; set; } = new();

    /// <summary>
    /// A list of lists, so the JSON value is an array whose elements are themselves arrays of drop
    /// entries; an absent key leaves an empty outer list.
    /// </summary>
    [JsonPropertyName("d")]
    public List<List<BlueprintDropEntry>> D { get; set; } = new();

    /// <summary>
    /// Null here means the key was missing or null, which is distinct from an explicit cap of 0;
    /// the same holds for WeeklyCap.
    /// </summary>
    [JsonPropertyName("dailyCap")]
    public int? DailyCap { get; set; }

    [JsonPropertyName("weeklyCap")]
    public int? WeeklyCap { get; set; }

    [JsonPropertyName("rewardTableId")]
    public string? RewardTableId { get; set; }

    /// <summary>
    /// Unlike the other strings, this defaults to "not_started" rather than empty when the key is
    /// missing.
    /// </summary>
    [JsonPropertyName("implStatus")]
    public string ImplStatus { get; set; } = "not_started";

    [JsonPropertyName("notes")]
    public string Notes { get; set; } = string.Empty;
}
