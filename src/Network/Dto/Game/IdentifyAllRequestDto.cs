namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>一键鉴定</summary>
public sealed class IdentifyAllRequestDto
{
}
