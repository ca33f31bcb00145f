/*
 * Item test compiled to item.has with n set from Count, which defaults to 1.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>v0.3 一元谓词 · 物品持有 name/count。</summary>
public class HasItemPredicate
{
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    [JsonPropertyName("count")] public int Count { get; set; } = 1;
}
