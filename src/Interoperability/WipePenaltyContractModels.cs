/*
 * Keeps at most one rescue contract per account in a concurrent dictionary and separately prices a
 * wipe for a player who has none. EquipTestContract stores a contract with one use,
 * TryGetActiveContract returns it only while uses remain, and TryConsumeRescueContractOnWipe
 * either decrements it (permanent collection) or removes it. CalculateWipePenalty reads none of
 * the stored contracts: it exempts players below a level floor of at least 30 and otherwise
 * derives silver, experience and durability losses from clamped ratios.
 */
using System.Collections.Concurrent;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 副本逃生（犯怯逃生）惩罚真值计算结果（新手保护线 30 级以下绝对豁免）。
/// </summary>
public sealed record WipePenaltyCalculationResult(
    bool IsBeginnerExempt,
    int PlayerLevel,
    int EnableWipePenaltyAboveLv,
    long ExpDeducted,
    long SilverDeducted,
    double EquippedDurabilityLossRatio,
    int EquippedDurabilityPointsLost,
    bool DestroyedAnyEquipment,
    string SummaryZh);

/// <summary>
/// 第六人援护契约内存 Provider（精确 QA/GDD 等级门槛与扣减规则单源）。
/// </summary>
public sealed class InMemorySixthManRescueContractProvider : ISixthManRescueContractProvider
{
    /// <summary>
    /// Keyed by account id, so equipping again replaces any earlier contract for that account.
    /// </summary>
    private readonly ConcurrentDictionary<long, SixthManRescueContractSnapshot> _activeContracts = new();

    /// <summary>
    /// A contract whose uses have reached zero stays stored but is reported here as null.
    /// </summary>
    public SixthManRescueContractSnapshot? TryGetActiveContract(long accountId)
        => _activeContracts.TryGetValue(accountId, out var contract) && contract.RemainingUsesToday > 0 ? contract : null;

    public SixthManRescueContractSnapshot EquipTestContract(
        long accountId,
        string heroTemplateId = "hero_sixth_man_swordsman",
        double statScalingRatio = 0.92,
        bool isPermanentCollection = false)
    {
        // Blank template ids fall back to the default hero; other ids are trimmed before being
        // stored and used for the Chinese name lookup.
        var normalizedHero = string.IsNullOrWhiteSpace(heroTemplateId) ? "hero_sixth_man_swordsman" : heroTemplateId.Trim();
        // Scaling is held within 0.90–0.95, so a requested 1.0 is stored as 0.95.
        var ratio = Math.Clamp(statScalingRatio, 0.90, 0.95);
        // The first eight hex digits of a new GUID make repeated equips for the same account and
        // hero produce different instance ids.
        var instanceId = $"rc_{accountId}_{normalizedHero}_{Guid.NewGuid().ToString("N")[..8]}";
        var contract = new SixthManRescueContractSnapshot(
            ContractInstanceId: instanceId,
            AccountId: accountId,
            HeroTemplateId: normalizedHero,
            HeroNameZh: ResolveHeroNameZh(normalizedHero),
            StatScalingRatio: ratio,
            IsPermanentCollection: isPermanentCollection,
            RemainingUsesToday: 1,
            ActivatedAtUtc: DateTimeOffset.UtcNow);
        _activeContracts[accountId] = contract;
        return contract;
    }

    public bool TryConsumeRescueContractOnWipe(
        long accountId,
        string contractInstanceId,
        string gameplayId,
        ulong runId,
        out SixthManRescueContractSnapshot? consumedContract)
    {
        consumedContract = null;
        // Fails when nothing is stored or the stored contract is used up.
        if (!_activeContracts.TryGetValue(accountId, out var contract) || contract.RemainingUsesToday <= 0)
        {
            return false;
        }

        // A blank requested id matches whatever contract is stored; otherwise ids must match
        // ignoring case.
        if (!string.IsNullOrWhiteSpace(contractInstanceId)
            && !string.Equals(contract.ContractInstanceId, contractInstanceId, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        if (contract.IsPermanentCollection)
        {
            // Permanent contracts stay in the dictionary; starting from one use this reaches zero,
            // after which TryGetActiveContract returns null.
            var decremented = contract with { RemainingUsesToday = Math.Max(0, contract.RemainingUsesToday - 1) };
            _activeContracts[accountId] = decremented;
            consumedContract = decremented;
        }
        else
        {
            // Non-permanent contracts are removed, and the removed snapshot becomes the out value.
            _activeContracts.TryRemove(accountId, out consumedContract);
        }

        return consumedContract is not null;
    }

    public WipePenaltyCalculationResult CalculateWipePenalty(
        long accountId,
        int playerLevel,
        long currentSilver,
        long currentExp,
        int enableWipePenaltyAboveLv = 30,
        double silverPenaltyRatio = 0.10,
        double expPenaltyRatio = 0.05,
        double durabilityLossRatio = 0.03)
    {
        // The floor can be raised but not lowered below 30: an argument of 20 becomes 30, so a
        // level 29 player is exempt.
        var penaltyLevelFloorLocal = Math.Max(30, enableWipePenaltyAboveLv);
        if (playerLevel < penaltyLevelFloorLocal)
        {
            return new WipePenaltyCalculationResult(
                IsBeginnerExempt: true,
                PlayerLevel: playerLevel,
                EnableWipePenaltyAboveLv: penaltyLevelFloorLocal,
                ExpDeducted: 0,
                SilverDeducted: 0,
                EquippedDurabilityLossRatio: 0.0,
                EquippedDurabilityPointsLost: 0,
                DestroyedAnyEquipment: false,
                SummaryZh: $"角色当前 {playerLevel} 级（低于 {penaltyLevelFloorLocal} 级新手保护线），享受新手团灭绝对豁免（零扣经验、零扣银两、零扣耐久）。");
        }

        var silverRatio = Math.Clamp(silverPenaltyRatio, 0.01, 0.5);
        var expRatio = Math.Clamp(expPenaltyRatio, 0.01, 0.3);
        var durabilityRatio = Math.Clamp(durabilityLossRatio, 0.02, 0.05);

        var availableSilver = Math.Max(0L, currentSilver);
        var availableExp = Math.Max(0L, currentExp);
        // With 12,000 silver at ratio 0.10 the loss is 1,200; with no silver it becomes level × 50
        // with a minimum of 500, e.g. 2,000 at level 40.
        var silverPenalty = availableSilver > 0L
            ? Math.Max(1L, (long)Math.Round(availableSilver * silverRatio))
            : Math.Max(1L * 500L, playerLevel * 50L);
        if (availableSilver > 0L && silverPenalty > availableSilver)
        {
            silverPenalty = availableSilver;
        }

        // Same pattern for experience: with none held the loss is level × 120 with a minimum of
        // 1,000, e.g. 6,000 at level 50.
        var expPenalty = availableExp > 0L
            ? Math.Max(1L, (long)Math.Round(availableExp * expRatio))
            : Math.Max(1L * 1000L, playerLevel * 120L);

        // Points come from a fixed base of 500, so the clamped ratio range 0.02–0.05 gives 10–25
        // points; the default 0.03 gives 15.
        var durabilityPointsLost = Math.Max(2, (int)Math.Round(500.0 * durabilityRatio));

        // Equipment destruction is reported as false in both this result and the exempt one.
        return new WipePenaltyCalculationResult(
            IsBeginnerExempt: false,
            PlayerLevel: playerLevel,
            EnableWipePenaltyAboveLv: penaltyLevelFloorLocal,
            ExpDeducted: expPenalty,
            SilverDeducted: silverPenalty,
            EquippedDurabilityLossRatio: durabilityRatio,
            EquippedDurabilityPointsLost: durabilityPointsLost,
            DestroyedAnyEquipment: false,
            SummaryZh: $"角色 {playerLevel} 级（≥{penaltyLevelFloorLocal} 级）无援护契约团灭：扣除经验 {expPenalty}、银两 {silverPenalty}、穿戴装备耐久折损 {durabilityRatio * 100.0:0.#}%（-{durabilityPointsLost} 点，保底保留装备本体绝不销毁）。");
    }

    private static string ResolveHeroNameZh(string heroTemplateId)
    {
        var normalized = heroTemplateId.ToLowerInvariant();
        // Matches substrings in the lowercased id in order, so the first matching rule wins and
        // unmatched ids get the swordsman name.
        return normalized switch
        {
            var id when id.Contains("healer", StringComparison.Ordinal) || id.Contains("putuo", StringComparison.Ordinal) => "南海慈航神医（第6人豪杰）",
            var id when id.Contains("seal", StringComparison.Ordinal) || id.Contains("fangcun", StringComparison.Ordinal) => "灵台乾坤道尊（第6人豪杰）",
            _ => "长安镇远剑侠（第6人豪杰）"
        };
    }
}
