using System;

namespace Lordemex.SharedLogic.Network.Dto.Save;

/// <summary>请求服务器发送当前账号 pool 角色容器列表。</summary>
[Serializable]
public class RequestPoolCharactersCommandDto
{
}
