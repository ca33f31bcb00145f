namespace Lordemex.SharedLogic.MarketSinkProcess
{
    /// <summary>
    /// 宠物合成/分解 要素防回退校验结果。
    /// </summary>
    public sealed record PetSynthesisRecycleGuardResult(
        bool IsAllowed,
        long MainPetId,
        long SubPetId,
        bool BlockedByNoRecycle,
        string? ErrorCode = null,
        string? ErrorMessage = null);
}
