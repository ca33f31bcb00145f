/*
 * Immutable records describing a mail send request and the results of sending and claiming mail.
 */
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Interoperability;
/// <summary>
/// ExpireDays defaults to 30 and ExpireAtUtc to null when omitted.
/// </summary>
public sealed record MailSendRequest(
    long AccountId,
    string IdempotencyKey,
    string SenderType,
    string SenderName,
    string Title,
    string Body,
    EconomyResourceDelta Attachments,
    EconomySourceContext SourceContext,
    int ExpireDays = 30,
    DateTime? ExpireAtUtc = null);

/// <summary>
/// Error code and message default to null, and IsIdempotentReplay to false.
/// </summary>
public sealed record MailSendResult(
    bool Success,
    string MailUid,
    bool IsIdempotentReplay = false,
    string ErrorCode = null,
    string ErrorMessage = null);

/// <summary>
/// Change flags default to false and counts to zero unless given.
/// </summary>
public sealed record MailClaimResult(
    bool Success,
    string MailUid,
    bool AlreadyClaimed = false,
    bool WalletChanged = false,
    bool InventoryChanged = false,
    bool PetChanged = false,
    int UnreadCount = 0,
    int UnclaimedAttachmentCount = 0,
    MailSummaryDto Mail = null,
    string ErrorCode = null,
    string ErrorMessage = null);
