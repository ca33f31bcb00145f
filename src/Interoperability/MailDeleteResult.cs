/*
 * Reports a mail deletion: deleted and rejected counts, refreshed unread and attachment counts,
 * optional summaries, and error details.
 */
using System.Collections.Generic;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Interoperability;

public sealed record MailDeleteResult(
    bool Success,
    int DeletedCount,
    int RejectedCount = 0,
    int UnreadCount = 0,
    int UnclaimedAttachmentCount = 0,
    IReadOnlyList<MailSummaryDto>? Mails = null,
    string? ErrorCode = null,
    string? ErrorMessage = null);
