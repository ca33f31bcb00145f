/*
 * Pairs an empty request command with its response, which lists the pool's characters using the
 * Game CharacterDto type.
 */
using System.Text.Json.Serialization;
using Game = Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Network.Dto.Save;

[Serializable]
public class RequestPoolCharactersCommandDto
{
}

[Serializable]
public class PoolCharactersResponseDto
{
    [JsonPropertyName("characters")]
    public List<Game.CharacterDto> Characters { get; set; } = new();
}
