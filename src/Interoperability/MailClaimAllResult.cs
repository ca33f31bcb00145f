/*
 * Reports a claim-all pass over mail: claimed and remaining counts, claimed ids, whether a full
 * bag stopped it, which holdings changed, and refreshed mail counts.
 */
using System.Collections.Generic;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Interoperability;

public sealed record MailClaimAllResult(
    bool Success,
    int ClaimedCount,
    int RemainingUnclaimedCount,
    IReadOnlyList<string> ClaimedMailUids,
    bool StoppedDueToBagFull = false,
    bool WalletChanged = false,
    bool InventoryChanged = false,
    bool PetChanged = false,
    int UnreadCount = 0,
    int UnclaimedAttachmentCount = 0,
    IReadOnlyList<MailSummaryDto>? Mails = null,
    string? Message = null);
