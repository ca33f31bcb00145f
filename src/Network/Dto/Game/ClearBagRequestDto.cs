namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>重置背包请求：清空所有背包槽位</summary>
public sealed class ClearBagRequestDto
{
}
