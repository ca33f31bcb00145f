using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Network.Dto.Save;

/// <summary>
/// pool 角色容器列表响应数据传输对象
/// 用于响应 RequestPoolCharactersCommandDto 请求
/// </summary>
[System.Serializable]
public class PoolCharactersResponseDto
{
    /// <summary>角色列表</summary>
    [JsonPropertyName("characters")]
    public List<CharacterDto> Characters { get; set; } = new();
}
