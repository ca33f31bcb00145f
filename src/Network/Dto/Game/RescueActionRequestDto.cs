/*
 * Rescue action request; ContractDefId defaults to "contract_silver_swordsman" when the client
 * leaves it unset.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class RescueActionRequestDto
    {
        /// <summary>magic_incant | switch_contract | refund_resurrection</summary>
        public string Action { get; set; } = string.Empty;

        public string ContractDefId { get; set; } = "contract_silver_swordsman";
    }
}
