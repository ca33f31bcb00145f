/*
 * Chat message contracts: a send request with channel and text, its success/reason reply, the
 * pushed message record with sender and bubble details, and a history request whose reply is a
 * list of those pushed records.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class ChatSendRequestDto
    {
        public int Channel { get; set; }

        public string Text { get; set; } = string.Empty;
    }

    public sealed class ChatSendResponseDto
    {
        public bool Success { get; set; }
        public string? Reason { get; set; }
    }

    public sealed class ChatPushDto
    {
        public int        Channel      { get; set; }
        public long       SenderId     { get; set; }
        public string     SenderName   { get; set; } = string.Empty;
        public string     Text         { get; set; } = string.Empty;
        public long       Ts           { get; set; }
        public long       SenderCharacterId { get; set; }
        public bool       HasBubbleSnapshot { get; set; }
        public int        SenderBubbleEid { get; set; }
        public int        SenderBubbleHue { get; set; }
    }

    /// <summary>
    /// Has no properties, so the history request carries no parameters.
    /// </summary>
    public sealed class ChatHistoryRequestDto
    {
    }

    public sealed class ChatHistoryResponseDto
    {
        /// <summary>
        /// Starts as an empty list, so a reply with no messages needs no null check.
        /// </summary>
        public System.Collections.Generic.List<ChatPushDto> Messages { get; set; } = new();
    }
}
