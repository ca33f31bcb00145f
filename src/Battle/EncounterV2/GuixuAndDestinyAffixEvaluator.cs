/*
 * Holds stateless battle rules for a 30-floor tower, an 18-boss mirror mode and opening team
 * buffs. The floor helpers clamp floors to 1..30 and track this month's clears in a 30-bit bitmap,
 * where floor n is bit n-1. The caller keeps the bitmap and month key, runs
 * EvaluateMonthlyBitmapReset before reading or marking bits, and stores what MarkFloorCleared
 * returns. The twin-unit methods change the states passed in: ApplyDamageToSymbiosisUnit runs
 * during a round, then EvaluateSymbiosisRoundEnd runs once at round end. The adaptation and draw
 * methods only return values, picking from the static tables by trimmed, case-insensitive id or by
 * seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>
/// 墨息幽域 · 轮回镇界（30 层）单层解析结果
/// </summary>
public sealed record MizongFloorResolution(
    int Floor,
    bool IsEliteBossFloor,
    string AiProfileId,
    string EncounterId,
    int BossCount,
    int GuardCount,
    bool IsFirstClearAvailable);

/// <summary>
/// 墨息幽域层数解析、归墟 Boss 镜像与词缀判定、天命开局 Buff 抽取
/// </summary>
public static class GuixuAndDestinyAffixEvaluator
{
    /// <summary>
    /// These four ids are the same strings used as the default affix of every entry in
    /// Guixu18BossCatalog.
    /// </summary>
    public const string AffixGuixuSymbiosis = "guixu_symbiosis";
    public const string AffixGuixuAdapt = "guixu_adapt";
    public const string AffixFrenzy = "frenzy";
    public const string AffixAntiHeal = "anti_heal";

    /// <summary>
    /// ResolveMizongFloor uses the elite profile on elite floors and the default profile on every
    /// other floor.
    /// </summary>
    public const string DefaultTowerAiProfile = "default_phys";
    public const string EliteFocusLowHpAiProfile = "focus_low_hp";
    public const int MizongMaxFloor = 30;
    public const int MizongEliteFloorStep = 5;
    /// <summary>
    /// Keeps the low 30 bits, one per floor, and clears bits 30 and 31 so they never count as
    /// cleared floors.
    /// </summary>
    public const uint Full30FloorMask = 0x3FFFFFFF; // 30 位全 1

    /// <summary>
    /// 判定指定墨息幽域层数是否为精英/Boss关（逢 5 必出，即 5/10/15/20/25/30）
    /// </summary>
    public static bool IsMizongEliteFloor(int floor, int eliteFloorStep = MizongEliteFloorStep)
    {
        // Clamping means floor 0 is treated as floor 1 (not elite) and floor 40 as floor 30
        // (elite).
        var clamped = Math.Clamp(floor, 1, MizongMaxFloor);
        // A step of zero or less becomes 1, which makes every floor elite.
        var step = Math.Max(1, eliteFloorStep);
        return clamped % step == 0;
    }

    /// <summary>
    /// 解析墨息幽域指定层数的 AI 画像及遭遇战规模配置
    /// </summary>
    public static MizongFloorResolution ResolveMizongFloor(
        int floor,
        uint currentMonthClearedBitmap = 0,
        int eliteFloorStep = MizongEliteFloorStep)
    {
        var clamped = Math.Clamp(floor, 1, MizongMaxFloor);
        var isElite = IsMizongEliteFloor(clamped, eliteFloorStep);

        // With the default step of 5, floors 5 and 10 get elite_5, floors 15 and 20 get elite_15,
        // and floors 25 and 30 get elite_30. With another step, an elite floor below 15 still gets
        // elite_5.
        var aiProfile = isElite ? EliteFocusLowHpAiProfile : DefaultTowerAiProfile;
        var encounterId = isElite 
            ? (clamped >= 25 ? "enc_mizong_floor_elite_30" : clamped >= 15 ? "enc_mizong_floor_elite_15" : "enc_mizong_floor_elite_5")
            : "enc_mizong_floor_normal";

        // The check uses the clamped floor, so an out-of-range request reads the bit for floor 1
        // or floor 30.
        var alreadyCleared = IsFloorFirstCleared(currentMonthClearedBitmap, clamped);

        // Boss and guard counts are fixed at 1 and 9 on every floor, elite or not.
        return new MizongFloorResolution(
            Floor: clamped,
            IsEliteBossFloor: isElite,
            AiProfileId: aiProfile,
            EncounterId: encounterId,
            BossCount: 1,
            GuardCount: 9,
            IsFirstClearAvailable: !alreadyCleared);
    }

    /// <summary>
    /// 检查 30 位位图中是否已包含通关标记
    /// </summary>
    public static bool IsFloorFirstCleared(uint bitmap, int floor)
    {
        // Floors outside 1..30 always read as not cleared, and the shift below never goes past bit
        // 29.
        if (floor < 1 || floor > MizongMaxFloor) return false;
        // Floor 1 maps to bit 0 and floor 30 to bit 29.
        var mask = 1u << (floor - 1);
        return (bitmap & mask) != 0u;
    }

    /// <summary>
    /// 标记通关并返回新的 30 位位图
    /// </summary>
    public static uint MarkFloorCleared(uint bitmap, int floor)
    {
        // An out-of-range floor changes nothing except that bits above 29 are dropped.
        if (floor < 1 || floor > MizongMaxFloor) return bitmap & Full30FloorMask;
        var mask = 1u << (floor - 1);
        // For example, bitmap 0 with floor 3 gives 0b100, which is 4.
        return (bitmap | mask) & Full30FloorMask;
    }

    /// <summary>
    /// 校验跨月自动重置并返回最新的月份及位图
    /// </summary>
    public static (uint bitmap, string monthKey, bool wasReset) EvaluateMonthlyBitmapReset(
        uint storedBitmap,
        string storedMonthKey,
        DateTime utcNow)
    {
        // Builds a month key from a four-digit, zero-padded year, a hyphen and a two-digit month.
        // It uses the year and month fields of utcNow as given.
        var currentMonthKey = $"{utcNow.Year:D4}-{utcNow.Month:D2}";
        // A blank stored key or any key that differs after trimming counts as a new month.
        // Comparison ignores case.
        if (string.IsNullOrWhiteSpace(storedMonthKey) || !string.Equals(storedMonthKey.Trim(), currentMonthKey, StringComparison.OrdinalIgnoreCase))
        {
            // On reset the bitmap starts empty, and the caller stores both the new key and the
            // empty bitmap.
            return (0u, currentMonthKey, true);
        }

        // In the same month the stored bitmap is kept, masked to 30 bits.
        return (storedBitmap & Full30FloorMask, currentMonthKey, false);
    }

    /// <summary>
    /// 处理【归墟共生】伤害结算击杀
    /// </summary>
    public static void ApplyDamageToSymbiosisUnit(SymbiosisTwinUnitState unit, int damage, int currentRound)
    {
        ArgumentNullException.ThrowIfNull(unit);
        // A unit that is already dead is skipped, so KilledAtRound keeps the round of the first
        // killing blow.
        if (damage <= 0 || unit.CurrentHp <= 0) return;

        // HP is floored at 0, so overkill damage never leaves negative HP.
        unit.CurrentHp = Math.Max(0, unit.CurrentHp - damage);
        if (unit.CurrentHp == 0)
        {
            unit.KilledAtRound = currentRound;
        }
    }

    /// <summary>
    /// 判定并执行回合结束时的【归墟共生】双生联动（逆转、复活）
    /// </summary>
    public static SymbiosisRoundEndOutcome EvaluateSymbiosisRoundEnd(
        SymbiosisTwinUnitState twinA,
        SymbiosisTwinUnitState twinB,
        int currentRound,
        double reviveHpRatio = 0.5,
        double survivorHealRatio = 0.2)
    {
        ArgumentNullException.ThrowIfNull(twinA);
        ArgumentNullException.ThrowIfNull(twinB);

        // The revive ratio is at least 0.1, so a revive never brings a twin back at near-zero HP.
        // The heal ratio may be 0, which means no heal.
        var reviveRatio = Math.Clamp(reviveHpRatio, 0.1, 1.0);
        var healRatio = Math.Clamp(survivorHealRatio, 0, 1.0);

        // Dead means HP of 0 or less, matching the floor of 0 used in ApplyDamageToSymbiosisUnit.
        var aDead = twinA.CurrentHp <= 0;
        var bDead = twinB.CurrentHp <= 0;

        // 情况 1：同回合双双击杀（全灭推演）
        if (aDead && bDead)
        {
            // Neither twin is changed here, and both HP values are reported as 0.
            return new SymbiosisRoundEndOutcome(
                currentRound,
                true, // IsBothKilled
                false,
                null,
                0,
                0,
                $"第 {currentRound} 回合末【归墟共生】双生体（{twinA.UnitNameZh} & {twinB.UnitNameZh}）同回合双杀成功，共生契约彻底瓦解！");
        }

        // 情况 2：A 阵亡，B 存活 -> B 触发逆转，复活 A，并回血
        if (aDead && !bDead)
        {
            // Math.Round uses banker's rounding here, so MaxHp 1001 at ratio 0.5 gives 500. The
            // floor of 1 keeps a small MaxHp from reviving at 0 HP.
            twinA.CurrentHp = Math.Max(1, (int)Math.Round(twinA.MaxHp * reviveRatio));
            twinA.KilledAtRound = null; // 重置阵亡标记，视为存活
            // The survivor heal is capped at MaxHp; for example, MaxHp 1000 at 0.2 adds 200.
            twinB.CurrentHp = Math.Min(twinB.MaxHp, twinB.CurrentHp + (int)Math.Round(twinB.MaxHp * healRatio));

            // Reports the revived twin's slot and both twins' HP after the revive and heal.
            return new SymbiosisRoundEndOutcome(
                currentRound,
                false,
                true, // IsReverseTriggered
                twinA.SlotIndex, // ReviveUnitSlot
                twinA.CurrentHp,
                twinB.CurrentHp,
                $"第 {currentRound} 回合末【归墟共生】触发：存活的 {twinB.UnitNameZh} 逆转生死，将 {twinA.UnitNameZh} 复活至 {twinA.CurrentHp} 气血！");
        }

        // 情况 3：B 阵亡，A 存活 -> A 触发逆转，复活 B，并回血
        if (!aDead && bDead)
        {
            // Mirrors the previous branch with the roles swapped: B is revived and A is healed.
            twinB.CurrentHp = Math.Max(1, (int)Math.Round(twinB.MaxHp * reviveRatio));
            twinB.KilledAtRound = null;
            twinA.CurrentHp = Math.Min(twinA.MaxHp, twinA.CurrentHp + (int)Math.Round(twinA.MaxHp * healRatio));

            return new SymbiosisRoundEndOutcome(
                currentRound,
                false,
                true,
                twinB.SlotIndex,
                twinA.CurrentHp,
                twinB.CurrentHp,
                $"第 {currentRound} 回合末【归墟共生】触发：存活的 {twinA.UnitNameZh} 逆转生死，将 {twinB.UnitNameZh} 复活至 {twinB.CurrentHp} 气血！");
        }

        // Both twins are alive, so nothing changes; a second call in the same round after a revive
        // also lands here.
        return new SymbiosisRoundEndOutcome(
            currentRound,
            false,
            false,
            null,
            twinA.CurrentHp,
            twinB.CurrentHp,
            $"第 {currentRound} 回合末【归墟共生】双生体均存活。");
    }

    /// <summary>
    /// 执行被击打时的【归墟应变】被击环境适应，状态切换
    /// </summary>
    public static GuixuAdaptationSnapshot EvaluateAdaptationOnHit(
        int slotIndex,
        GuixuAdaptationState currentState,
        AffixDamageCategory incomingDamageCategory)
    {
        // The unit becomes immune to the damage category that just hit it. The two numbers are the
        // physical and magic multipliers, with 0.0 on the immune side.
        switch (incomingDamageCategory)
        {
            case AffixDamageCategory.Physical:
                return new GuixuAdaptationSnapshot(
                    slotIndex,
                    GuixuAdaptationState.PhysicalImmune,
                    0.0,
                    1.0,
                    $"单位[{slotIndex}]受物理攻击触发【归墟应变】-> 切换为【物理免疫】（法术弱点暴露）");

            case AffixDamageCategory.Magic:
                return new GuixuAdaptationSnapshot(
                    slotIndex,
                    GuixuAdaptationState.MagicImmune,
                    1.0,
                    0.0,
                    $"单位[{slotIndex}]受法术攻击触发【归墟应变】-> 切换为【法术免疫】（物理弱点暴露）");

            // Other damage categories leave the state as it is. The physical multiplier is 0 only
            // under PhysicalImmune, and the magic multiplier is 0 only under MagicImmune.
            default:
                return new GuixuAdaptationSnapshot(
                    slotIndex,
                    currentState,
                    currentState == GuixuAdaptationState.PhysicalImmune ? 0.0 : 1.0,
                    currentState == GuixuAdaptationState.MagicImmune ? 0.0 : 1.0,
                    $"单位[{slotIndex}]保持【归墟应变】状态 {currentState}");
        }
    }

    /// <summary>
    /// 校验应用【归墟应变】被击命中时的实际伤害（免疫时无视伤害）
    /// </summary>
    public static (int damage, GuixuAdaptationSnapshot snapshot) ResolveAdaptiveHitDamage(
        int slotIndex,
        GuixuAdaptationState currentState,
        AffixDamageCategory incomingDamageCategory,
        int rawDamage)
    {
        // Negative raw damage is treated as 0.
        var damage = Math.Max(0, rawDamage);
        // Immunity is checked against the state before this hit. A first physical hit on a
        // non-immune unit deals full damage, and only a second physical hit in a row deals 0.
        var actualDamage =
            (currentState == GuixuAdaptationState.PhysicalImmune && incomingDamageCategory == AffixDamageCategory.Physical) ||
            (currentState == GuixuAdaptationState.MagicImmune && incomingDamageCategory == AffixDamageCategory.Magic)
                ? 0
                : damage;

        // The snapshot holds the state after this hit, which the caller must store for the next
        // hit.
        var snapshot = EvaluateAdaptationOnHit(slotIndex, currentState, incomingDamageCategory);
        return (actualDamage, snapshot);
    }

    /// <summary>
    /// 【归墟·五镜】模式 Boss 池（18 Boss）镜像及词缀注入资料
    /// </summary>
    public static readonly IReadOnlyList<GuixuBossMirrorDescriptor> Guixu18BossCatalog =
    new List<GuixuBossMirrorDescriptor>
    {
        new GuixuBossMirrorDescriptor(1, "guixu_boss_wuji", "归墟·乌鸡妖王镜像", "enc_guixu_wuji_symbiosis", "guixu_symbiosis"),
        new GuixuBossMirrorDescriptor(2, "guixu_boss_chechi", "归墟·车迟国师镜像", "enc_guixu_chechi_adapt", "guixu_adapt"),
        new GuixuBossMirrorDescriptor(3, "guixu_boss_heishan", "归墟·黑山老妖镜像", "enc_guixu_heishan_frenzy", "frenzy"),
        new GuixuBossMirrorDescriptor(4, "guixu_boss_jiuyou", "归墟·九幽冥主镜像", "enc_guixu_jiuyou_antiheal", "anti_heal"),
        new GuixuBossMirrorDescriptor(5, "guixu_boss_shuilu", "归墟·水陆邪魔镜像", "enc_guixu_wuji_symbiosis", "guixu_symbiosis"),
        new GuixuBossMirrorDescriptor(6, "guixu_boss_qingyuan", "归墟·蚀月妖狐镜像", "enc_guixu_chechi_adapt", "guixu_adapt"),
        new GuixuBossMirrorDescriptor(7, "guixu_boss_silingshou", "归墟·四灵混沌镜像", "enc_guixu_heishan_frenzy", "frenzy"),
        new GuixuBossMirrorDescriptor(8, "guixu_boss_wukong", "归墟·六耳心魔镜像", "enc_guixu_jiuyou_antiheal", "anti_heal"),
        new GuixuBossMirrorDescriptor(9, "guixu_boss_huangfeng", "归墟·黄风大圣镜像", "enc_guixu_wuji_symbiosis", "guixu_symbiosis"),
        new GuixuBossMirrorDescriptor(10, "guixu_boss_baigujing", "归墟·白骨夫人镜像", "enc_guixu_chechi_adapt", "guixu_adapt"),
        new GuixuBossMirrorDescriptor(11, "guixu_boss_kuiMulang", "归墟·奎木狼尊镜像", "enc_guixu_heishan_frenzy", "frenzy"),
        new GuixuBossMirrorDescriptor(12, "guixu_boss_jinjiao", "归墟·金角银角镜像", "enc_guixu_wuji_symbiosis", "guixu_symbiosis"),
        new GuixuBossMirrorDescriptor(13, "guixu_boss_honghaier", "归墟·圣婴大王镜像", "enc_guixu_jiuyou_antiheal", "anti_heal"),
        new GuixuBossMirrorDescriptor(14, "guixu_boss_jindou", "归墟·独角兕王镜像", "enc_guixu_chechi_adapt", "guixu_adapt"),
        new GuixuBossMirrorDescriptor(15, "guixu_boss_niumowang", "归墟·平天大圣镜像", "enc_guixu_heishan_frenzy", "frenzy"),
        new GuixuBossMirrorDescriptor(16, "guixu_boss_huangmei", "归墟·黄眉老佛镜像", "enc_guixu_chechi_adapt", "guixu_adapt"),
        new GuixuBossMirrorDescriptor(17, "guixu_boss_dapeng", "归墟·金翅大鹏镜像", "enc_guixu_heishan_frenzy", "frenzy"),
        new GuixuBossMirrorDescriptor(18, "guixu_boss_jiutou", "归墟·九头元圣镜像", "enc_guixu_jiuyou_antiheal", "anti_heal")
    };

    /// <summary>
    /// 随机抽签 18 Boss 中的任意 1 Boss 作为归墟镜像，并挂载其王牌词缀。
    /// 亦支持通过 forceArchetype 和 forceAffix 强制锁定。
    /// </summary>
    public static (GuixuBossMirrorDescriptor descriptor, string resolvedAffixId) SelectGuixuMirrorAndAffix(
        int seed,
        string? forceArchetype = null,
        string? forceAffix = null)
    {
        // An archetype id that matches no entry falls back to the first catalog entry instead of a
        // seeded draw.
        GuixuBossMirrorDescriptor descriptor;
        if (!string.IsNullOrWhiteSpace(forceArchetype))
        {
            descriptor = Guixu18BossCatalog.FirstOrDefault(m => string.Equals(m.ArchetypeId, forceArchetype.Trim(), StringComparison.OrdinalIgnoreCase))
                         ?? Guixu18BossCatalog[0];
        }
        else
        {
            // For example, seed -20 gives 20 % 18 = 2, the third entry. A seed of int.MinValue
            // makes Math.Abs throw OverflowException.
            var index = Math.Abs(seed) % Guixu18BossCatalog.Count;
            descriptor = Guixu18BossCatalog[index];
        }

        // A forced affix is only trimmed and is not checked against the four affix constants.
        var resolvedAffix = !string.IsNullOrWhiteSpace(forceAffix) 
            ? forceAffix.Trim() 
            : descriptor.DefaultAffixId;

        return (descriptor, resolvedAffix);
    }

    /// <summary>
    /// 天命开局 Buff 池
    /// </summary>
    public static readonly IReadOnlyList<DestinyOpeningBuffAffix> DestinyBuffPool =
    new List<DestinyOpeningBuffAffix>
    {
        new DestinyOpeningBuffAffix("destiny_tiger_might", "天命·虎力破军", "全队物理伤害结果提升 18%，物理暴击率提升 8%。",
            PhysDamageBonusPct: 0.18, MagDamageBonusPct: 0.0, DamageReductionPct: 0.0, SpeedBonusFlat: 0, CritRateBonusPct: 0.08),
        new DestinyOpeningBuffAffix("destiny_deer_spirit", "天命·鹿力灵泉", "全队法术伤害结果提升 18%，法术暴击率提升 8%。",
            PhysDamageBonusPct: 0.0, MagDamageBonusPct: 0.18, DamageReductionPct: 0.0, SpeedBonusFlat: 0, CritRateBonusPct: 0.08),
        new DestinyOpeningBuffAffix("destiny_ram_shield", "天命·羊力金刚", "全队受到物理与法术伤害降低 15%，速度提升 30 点。",
            PhysDamageBonusPct: 0.0, MagDamageBonusPct: 0.0, DamageReductionPct: 0.15, SpeedBonusFlat: 30, CritRateBonusPct: 0.0),
        new DestinyOpeningBuffAffix("destiny_thunder_echo", "天命·五雷轰顶", "全队物理与法术伤害结果双双提升 12%，暴击率提升 6%。",
            PhysDamageBonusPct: 0.12, MagDamageBonusPct: 0.12, DamageReductionPct: 0.05, SpeedBonusFlat: 15, CritRateBonusPct: 0.06),
        new DestinyOpeningBuffAffix("destiny_immortal_wind", "天命·仙风道骨", "全队速度提升 60 点，受到伤害降低 10%。",
            PhysDamageBonusPct: 0.06, MagDamageBonusPct: 0.06, DamageReductionPct: 0.10, SpeedBonusFlat: 60, CritRateBonusPct: 0.04),
        new DestinyOpeningBuffAffix("destiny_fortune_wheel", "天命·鸿运齐天", "全队暴击率提升 15%，全伤害提升 10%。",
            PhysDamageBonusPct: 0.10, MagDamageBonusPct: 0.10, DamageReductionPct: 0.08, SpeedBonusFlat: 20, CritRateBonusPct: 0.15)
    };

    /// <summary>
    /// 随机抽签 6 Buff 中的任意 1 种作为天命赐福
    /// </summary>
    public static DestinyOpeningBuffAffix DrawDestinyOpeningBuff(int deterministicSeed, string? forceAffixId = null)
    {
        // An unknown forced id is ignored, and the seeded draw below is used instead.
        if (!string.IsNullOrWhiteSpace(forceAffixId))
        {
            var matching = DestinyBuffPool.FirstOrDefault(b => string.Equals(b.AffixId, forceAffixId.Trim(), StringComparison.OrdinalIgnoreCase));
            if (matching != null) return matching;
        }

        // For example, seed 13 gives 13 % 6 = 1, which is destiny_deer_spirit. Math.Abs throws
        // OverflowException on int.MinValue.
        var index = Math.Abs(deterministicSeed) % DestinyBuffPool.Count;
        return DestinyBuffPool[index];
    }
}
