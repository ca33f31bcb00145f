/*
 * Holds global tuning values that ComputeSingleSlot multiplies into monster HP, damage, defense
 * and speed, plus the per-draw chance that ResolveSlotCandidate spawns a protected candidate.
 * Every multiplier defaults to 1.0.
 */
namespace Lordemex.SharedLogic.Battle.EncounterV2
{
    /// <summary>
    /// 动态热调节器 / 运营全局配置
    /// </summary>
    public sealed record GlobalEncounterOpsKnobs
    {
        // 怪物全局倍率
        public double GlobalMonsterHpMultiplier { get; init; } = 1.0;
        public double GlobalMonsterDamageMultiplier { get; init; } = 1.0;
        public double GlobalMonsterSpeedMultiplier { get; init; } = 1.0;
        public double GlobalMonsterDefenseMultiplier { get; init; } = 1.0;

        // 芬妖幼雏生成概率，默认 5%
        public double FengyaoChildSpawnChance { get; init; } = 0.05;

        // 默认旋钮
        public static readonly GlobalEncounterOpsKnobs Default = new();
    }
}
