/*
 * Flag test compiled to flag.is. An is field missing from the JSON defaults to true.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Conditions;

/// <summary>v0.3 一元谓词 · flag 判断 key/is。</summary>
public class FlagPredicate
{
    [JsonPropertyName("key")] public string Key { get; set; } = "";
    [JsonPropertyName("is")] public bool Is { get; set; } = true;
}
