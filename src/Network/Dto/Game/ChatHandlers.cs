/*
 * Defines the chat send, push and history shapes. Unlike the neighbouring DTOs, these carry no
 * JsonPropertyName attributes, so their wire names depend on the serializer's naming policy.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>chat/send 请求体</summary>
public sealed class ChatSendRequestDto
{
    public int Channel { get; set; }

    public string Text { get; set; } = string.Empty;
}

/// <summary>chat/send 响应包</summary>
public sealed class ChatSendResponseDto
{
    public bool Success { get; set; }

    public string Reason { get; set; }
}

/// <summary>服务器推送的聊天消息</summary>
public sealed class ChatPushDto
{
    public int Channel { get; set; }

    public string SenderName { get; set; } = string.Empty;

    public long SenderId { get; set; }

    public string Text { get; set; } = string.Empty;

    /// <summary>服务器 Unix 秒</summary>
    public long Ts { get; set; }

    public long SenderCharacterId { get; set; }

    public bool HasBubbleSnapshot { get; set; }

    public int SenderBubbleEid { get; set; }

    public int SenderBubbleHue { get; set; }
}

/// <summary>chat/history 请求</summary>
public sealed class ChatHistoryRequestDto
{
    // 空体即可
}

public sealed class ChatHistoryResponseDto
{
    /// <summary>
    /// Starts as an empty list, so callers can iterate Messages without a null check when the
    /// payload omits it.
    /// </summary>
    public List<ChatPushDto> Messages { get; set; } = new List<ChatPushDto>();
}
