using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

/// <summary>
/// 任务列表请求
/// </summary>
[Serializable]
public class QuestListRequestDto
{
}
