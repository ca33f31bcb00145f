/*
 * Holds the reason text of a kick message for JSON serialization.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Common;

[Serializable]
public class KickedDto
{
    [JsonPropertyName("reason")] public string Reason { get; set; } = "";
}
