using System.Collections.Concurrent;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.MarketSinkProcess {
    /// <summary>
    /// 单向银行兑换评估依据快照记录
    /// </summary>
    public sealed record OneWayBankExchangeEvaluation(
        bool IsAllowed,
        string FromCurrency,
        string ToCurrency,
        long InputXianyuAmount,
        long ExchangeRate,
        long GrantedSilverAmount,
        string SinkId,
        string SourceId,
        string? ErrorCode = null,
        string? ErrorMessage = null
    );

    /// <summary>
    /// 闲鱼池抽卡产出物抽取出奖反馈映射记录
    /// </summary>
    public sealed record XianyuPoolDrawnItemOutcome(
        int DrawIndex,
        string EntryId,
        int ItemTemplateId,
        string NameZh,
        int Count,
        EconomyPoolTier PoolTier,
        bool IsBound,
        bool TriggeredHardPity,
        bool IsRareTarget,
        int? GemLevel = null,
        string? EquipSlot = null,
        int? EquipLevel = null,
        string? UnidentifiedLuckTier = null
    );
}
