using System.Collections.Generic;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>市场挂卖候选输入。</summary>
    /// <param name="EquipLevel">装备等级；非装备为 0。</param>
    /// <param name="AffixCount">实例属性词条条数；非装备为 0。</param>
    /// <param name="InstanceEffects">实例自带特效。</param>
    /// <param name="PetSkillCount">召唤兽已学技能条数；非宠为 0。</param>
    /// <param name="IsShenShou">召唤兽是否神兽；非宠为 false。</param>
    /// <param name="IsAdvancedPet">召唤兽是否进阶版本；非宠为 false。</param>
    /// <param name="ClientRequestedCurrency">客户端请求的计价货币；可为空。</param>
    /// <param name="CurrentSevenDayAvgPrice">当前7日均价；可为空。</param>
    /// <param name="SellerUsedWeeklyQuota">本周期已占挂卖名额。</param>
    public sealed record MarketListingCandidateInput(
        long SellerAccountId,
        string CatalogKey,
        int ItemOrPetTemplateId,
        int Quantity,
        long UnitPrice,
        EconomyPoolTier PoolTier,
        bool IsBound = false,
        bool IsNoRecycle = false,
        bool IsPet = false,
        int EquipLevel = 0,
        int AffixCount = 0,
        IReadOnlyList<string>? InstanceEffects = null,
        int PetSkillCount = 0,
        bool IsShenShou = false,
        bool IsAdvancedPet = false,
        string? ClientRequestedCurrency = null,
        long? CurrentSevenDayAvgPrice = null,
        int SellerUsedWeeklyQuota = 0);
}
