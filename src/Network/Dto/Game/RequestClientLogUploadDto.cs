/*
 * Carries a reason string, which defaults to "gm_pull" when none is set.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public class RequestClientLogUploadDto
    {
        [JsonPropertyName("reason")]
        public string Reason { get; set; } = "gm_pull";
    }
}
