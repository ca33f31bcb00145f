/*
 * One rescue contract offer as shown for purchase. It holds hero, role and cost texts, the minimum
 * level, whether the contract is permanent, whether it can be bought, and a reason text for when
 * it cannot.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class RescueContractOfferDto
    {
        public string ContractDefId { get; set; } = string.Empty;

        public string HeroNameZh { get; set; } = string.Empty;

        public string RoleSummaryZh { get; set; } = string.Empty;

        public int MinLevel { get; set; }

        public string CostTextZh { get; set; } = string.Empty;

        public string StatScalingTextZh { get; set; } = string.Empty;

        public bool IsPermanentCollection { get; set; }

        public bool CanPurchase { get; set; }

        public string UnavailableReasonZh { get; set; } = string.Empty;
    }
}
