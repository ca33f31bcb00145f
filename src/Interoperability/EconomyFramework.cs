/*
 * Defines shared economy terms and service entry points: string keys naming each currency, pool
 * tiers, policies for what happens when storage is full, a concurrency-conflict error code, and
 * async interfaces for running economy transactions and for system mail plus player mailbox
 * operations. Mailbox calls are keyed by account id; the claim calls also take a character id that
 * callers may leave null.
 */
using System.Collections.Concurrent;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Lordemex.SharedLogic.Network.Dto.Game;
using Lordemex.SharedLogic.QuestProcess;

namespace Lordemex.SharedLogic.Interoperability
{
    /// <summary>
    /// Each key is a const string, so its value is compiled into every caller; changing one needs a
    /// rebuild of each assembly that uses it.
    /// </summary>
    public static class EconomyCurrencyKeys
    {
        public const string Silver = "silver";
        public const string ReserveSilver = "reserve_silver";
        public const string Xianyu = "xianyu";
        public const string HunYu = "hunyu";
        public const string Merit = "merit";
        public const string GuildContrib = "guild_contrib";
        public const string Stamina = "stamina";
        public const string Vitality = "vitality";
        public const string Exp = "exp";
        public const string Popularity = "popularity";
        public const string SectContrib = "sect_contrib";
    }

    /// <summary>
    /// The tiers carry explicit values 1 to 4, so a stored or cast value of 0 matches no named
    /// tier.
    /// </summary>
    public enum EconomyPoolTier
    {
        Pool1_CoreGrowthBound = 1,
        Pool2_EndgameBreakthroughBound = 2,
        Pool3_CatchupSemiTradable = 3,
        Pool4_ConsumableAndCosmetic = 4
    }

    /// <summary>
    /// RejectOnFull is 0, the enum's default value, so a policy field that is never set means
    /// reject.
    /// </summary>
    public enum EconomyOverflowPolicy
    {
        RejectOnFull = 0,
        FallbackToMail = 1,
        FallbackToOverflowStash = 2
    }

    // HealthDimension is built from ModuleHealthCardContracts.cs, next to HealthCheckIssue/HealthCheckReport.

    public static class EconomyErrorCodes
    {
        public const string EC_CONCURRENCY_CONFLICT = "EC_CONCURRENCY_CONFLICT";
    }

    public interface IEconomyTransactionService
    {
        ValueTask<EconomyTransactionResult> ExecuteAsync(EconomyTransactionRequest request, CancellationToken ct = default);
    }

    public interface IMailService
    {
        Task<MailSendResult> SendSystemMailAsync(MailSendRequest request, CancellationToken ct = default);
        
        // --- C 端玩家面（Mail Player Operation Sink）---
        Task<MailListResponseDto> ListMailsAsync(long accountId, bool includeExpired = false, CancellationToken ct = default);
        Task<MailMarkReadResponseDto> MarkReadAsync(long accountId, string mailUid, CancellationToken ct = default);
        Task<MailClaimResult> ClaimMailAsync(long accountId, string mailUid, long? characterId = null, CancellationToken ct = default);
        Task<MailClaimAllResult> ClaimAllMailsAsync(long accountId, long? characterId = null, CancellationToken ct = default);
        Task<MailDeleteResult> DeleteMailAsync(long accountId, string mailUid, CancellationToken ct = default);
        Task<MailDeleteResult> DeleteReadMailsAsync(long accountId, CancellationToken ct = default);
        Task<(int unreadCount, int redDotCount)> GetBadgeCountsAsync(long accountId, CancellationToken ct = default);
    }
}
