/*
 * Wraps one CharacterDto under the key character, starting as a new instance rather than null.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    [System.Serializable]
    public class CharacterSnapshotDto
    {
        [JsonPropertyName("character")]
        public CharacterDto Character { get; set; } = new();
    }
}
