using System;

namespace Lordemex.SharedLogic.Network.Dto.Quest;

/// <summary>任务列表请求数据传输对象（空 DTO）</summary>
[Serializable]
public class QuestListRequestDto
{
}
