/*
 * Builds benchmark pet snapshots and the static tables behind them. ComputePetSnapshot turns an
 * owner level, a tier spec and a tactical archetype into a role, allocated attribute points, gear
 * and spirit-stone bonuses, equipped combat stats, a model and a skill list. The static helpers
 * compute gem and spirit-stone values, cultivation caps and levels, assist skill levels, pets per
 * member and the squad quota. BuildShenShouGrantPlan spends that quota over (slot, sub) positions
 * from dispatch queues, assigning a model, form and star level to each. BuildShenShouGrantSet
 * returns the keys of that same plan, so the set and the plan agree for the same inputs.
 */
using System.Linq;
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Config;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.DirectorBenchmark;

public sealed partial class BenchmarkProfilesConfigDomain : IVersionedConfigDomain
{
    /// <summary>
    /// Works in a fixed order: role flags, skill slot count, aptitudes, attribute points, gear and
    /// spirit-stone bonuses, then raw equipped stats. Only after that are the model and skills
    /// resolved, and the skill-dependent speed, HP and magic adjustments applied. The adjustments
    /// read petSkills, so they must stay after the skill trimming call.
    /// </summary>
    private static BenchmarkPetSnapshot ComputePetSnapshot(
        int ownerLevel,
        BenchmarkTierSpec tier,
        string lineupKey,
        BenchmarkPartySlotTemplate slot,
        long ownerMemberId,
        int cultLevel,
        int gemGrade,
        int subIdx = 0,
        string matrixRole = "", bool isActive = false,
        string tacticalArchetype = "balanced",
        int starLevel = 0,
        string form = "none",
        string? shenShouModelOverride = null)
    {
        // Pet level is the owner level plus 10, capped at 180. For example, owner 100 gives 110
        // and owner 175 gives 180.
        var petLevel = Math.Min(180, ownerLevel + 10);
        var speedShield = string.Equals(tacticalArchetype, "speed_shield", StringComparison.Ordinal);
        var turtleWall = string.Equals(tacticalArchetype, "turtle_wall", StringComparison.Ordinal);
        // The three flags cannot all be true: mageLike requires that neither speed_shield nor
        // turtle_wall is set. A starred pet with form "magic" counts as mage-like even under a
        // physical archetype. For example, "balanced" with starLevel 2 and form "magic" gives
        // mageLike true.
        var mageLike = !speedShield && !turtleWall &&
                       (tacticalArchetype is "mage_burst" or "mage_bruiser" ||
                        (starLevel > 0 && string.Equals(form, "magic", StringComparison.Ordinal)));
        // Priority order is speed_shield, then turtle_wall, then mage-like; anything else is
        // "phys".
        var petRole = speedShield ? "fast_support" : turtleWall ? "turtle_tank" : mageLike ? "mage" : "phys";

        // The same slot count feeds both aptitude resolution and skill trimming, so the aptitude
        // caps and the final skill list agree.
        var desiredSlotsForThisOwner = ResolveTargetPetSkillSlots(ownerLevel, tier.Score, subIdx);
        // starLevel=1 时技能栏上限为 16
        var petSkillSlots = starLevel == 1 ? Math.Min(desiredSlotsForThisOwner, 16) : desiredSlotsForThisOwner;
        // trimStarLevel is consumed by the skill trimming call; rarityZh and lianYao go straight
        // into the snapshot.
        var (attackPotential, defensePotential, hpPotential, mpPotential,
             speedPotential, dodgePotential, growth,
             trimStarLevel, rarityZh, lianYao) =
            ResolvePetAptitudesAndCapsForStar(tier, starLevel, petSkillSlots, speedShield, turtleWall);

        // 神兽模板身属性：整体总量按档位潜力加成控制（PotentialBonusMult）。
        double petAttrTotal;
        StatAllocationWeights weights;
        // Every weight row sums to 1.0, so the whole petAttrTotal is distributed. The default
        // branch covers "balanced" and any unrecognised archetype string.
        switch (tacticalArchetype)
        {
            case "speed_shield":
                weights = new StatAllocationWeights { Constitution = 0.06, Agility = 0.94 };
                break;
            case "turtle_wall":
                weights = new StatAllocationWeights { Constitution = 0.72, Stamina = 0.28 };
                break;
            case "mage_burst":
                weights = new StatAllocationWeights { Constitution = 0.10, Magic = 0.9 };
                break;
            case "mage_bruiser":
                weights = new StatAllocationWeights { Constitution = 0.28, Magic = 0.56, Stamina = 0.16 };
                break;
            case "phys_violent":
                weights = new StatAllocationWeights { Constitution = 0.08, Strength = 0.72, Agility = 0.20 };
                break;
            case "phys_breaker":
                weights = new StatAllocationWeights { Constitution = 0.10, Strength = 0.84, Agility = 0.06 };
                break;
            case "phys_stealth":
                weights = new StatAllocationWeights { Constitution = 0.06, Strength = 0.66, Agility = 0.28 };
                break;
            default:
                weights = new StatAllocationWeights { Constitution = 0.20, Strength = 0.62, Stamina = 0.18 };
                break;
        }
        // For example, petLevel 110 with PotentialBonusMult 2 gives 550 + 198 = 748 points.
        petAttrTotal = petLevel * 5.0 + petLevel * tier.PotentialBonusMult * 0.9;

        // Each base is rounded on its own, so the five bases can sum to slightly more or less than
        // petAttrTotal. With 748 points and the default weights, con base = round(149.6) = 150.
        var conBase = (int)Math.Round(petAttrTotal * weights.Constitution, MidpointRounding.AwayFromZero);
        var magicBase = (int)Math.Round(petAttrTotal * weights.Magic, MidpointRounding.AwayFromZero);
        var strengthBase = (int)Math.Round(petAttrTotal * weights.Strength, MidpointRounding.AwayFromZero);
        var staminaBase = (int)Math.Round(petAttrTotal * weights.Stamina, MidpointRounding.AwayFromZero);
        var agilityBase = (int)Math.Round(petAttrTotal * weights.Agility, MidpointRounding.AwayFromZero);
        // Every attribute starts at 20 + petLevel before its allocated base is added. With
        // petLevel 110 and con base 150, con = 280.
        var con = 20 + petLevel + conBase;
        var magic = 20 + petLevel + magicBase;
        var strength = 20 + petLevel + strengthBase;
        var stamina = 20 + petLevel + staminaBase;
        var agility = 20 + petLevel + agilityBase;
        // The JSON holds only the allocated bases, not the 20 + petLevel floor.
        var allocatedPointsJson =
            $"{{\"constitution\":{conBase},\"magic\":{magicBase},\"strength\":{strengthBase},\"stamina\":{staminaBase},\"agility\":{agilityBase}}}";
        // A non-positive PetEquipMult zeroes every gear base. Otherwise, owner 100 with multiplier
        // 1 gives 0.45 + 0.5714 = 1.0214, and baseHpEq = round(183.86) = 184. These Math.Round
        // calls use the default to-even midpoint rule, unlike the attribute rounding above.
        var gearScale = tier.PetEquipMult <= 0.0 ? 0.0 : (0.45 + ownerLevel / 175.0) * tier.PetEquipMult;
        var baseHpEq = (int)Math.Round(180.0 * gearScale);
        var baseMpEq = (int)Math.Round(80.0 * gearScale);
        // Only phys-role pets get the larger attack base and the attack bonus; mage, speed_shield
        // and turtle_wall pets get 30 and 0.
        var baseAttackEq = (mageLike || speedShield || turtleWall) ? (int)Math.Round(30.0 * gearScale) : (int)Math.Round(95.0 * gearScale);
        var baseAttackBonusEq = (mageLike || speedShield || turtleWall) ? 0 : (int)Math.Round(90.0 * gearScale);
        var baseDefenseEq = (int)Math.Round(95.0 * gearScale);
        var baseMagicEq = mageLike ? (int)Math.Round(45.0 * gearScale) : 0;
        // turtle_wall gets no gear speed, and speed_shield gets four times the normal speed base.
        var baseSpeedEq = turtleWall ? 0 : (int)Math.Round((speedShield ? 160 : 40) * gearScale);
        // One grade per 10 pet levels, clamped to 1..10. For example, petLevel 110 gives 11, which
        // clamps to 10.
        var tierGemGrade = Math.Clamp(petLevel / 10, 1, 10);

        int zhenMianLevel;
        // Tier score maps to a weight from 0 to 10. The top band jumps from 8 straight to 10 for
        // scores above 95.
        var personalityWeight = tier.Score switch
        {
            <= 15 => 0,
            <= 30 => 1,
            <= 50 => 2,
            <= 60 => 3,
            <= 70 => 4,
            <= 80 => 5,
            <= 86 => 6,
            <= 90 => 7,
            <= 95 => 8,
            _ => 10
        };
        var zhenMianSkillCap = tier.HasNoLevelLimitEffect ? 10 : tierGemGrade;
        // The stone level is the tier weight capped by the gem grade, unless the tier has no level
        // limit (cap 10). For example, score 88 (weight 7) with petLevel 50 (grade 5) gives level
        // 5.
        zhenMianLevel = personalityWeight <= 0 ? 0 : Math.Min(personalityWeight, zhenMianSkillCap);
        // 精魄值按 zhenMianLevel 折算：杀气10/灵性30/灵力8/福泽6/法力4
        var shaQiValue = CalcJingpoValue(10d, zhenMianLevel);
        var lingXingValue = CalcJingpoValue(30d, zhenMianLevel);
        var lingLiValue = CalcJingpoValue(8d, zhenMianLevel);
        var goodFortuneValue = turtleWall ? 0 : CalcJingpoValue(6d, zhenMianLevel);    // 福泽，除小龟外一律给
        var fuDouValue = CalcJingpoValue(4d, zhenMianLevel);
        // The attack stone value goes only to phys pets and the magic one only to mage-like pets;
        // speed_shield and turtle_wall get neither.
        if (!mageLike && !speedShield && !turtleWall) baseAttackEq += shaQiValue;
        else if (mageLike) baseMagicEq += fuDouValue;
        // turtle_wall adds nothing here because its goodFortuneValue was set to 0.
        baseSpeedEq += goodFortuneValue;
        // turtle_wall pets and pets in slot 3 or 4 take the defense stone bonus; all others take
        // the HP one.
        if (turtleWall || slot.SlotIndex is 3 or 4) baseDefenseEq += lingLiValue;
        else baseHpEq += lingXingValue;

        // Each equipped stat is a ceiling of an aptitude-and-attribute formula plus its gear base.
        // For example, petLevel 110, hpPotential 5000, con 280 and growth 1.2 give 550 + 2016 =
        // 2566 before baseHpEq.
        var maxHpEquippedPet = CeilToInt(petLevel * hpPotential / 1000.0 + con * growth * 6.0) + baseHpEq;
        var maxMpEquippedPet = CeilToInt(petLevel * mpPotential / 1000.0 + magic * growth * 2.5) + baseMpEq;
        var damageEquippedPet = CeilToInt(petLevel * attackPotential * (13.8 + 10.0 * growth) / 7500.0 +
                                          strength * growth + baseAttackBonusEq / 3.0) +
                                baseAttackEq;
        var defenseEquippedPet = CeilToInt(petLevel * defensePotential * (4.8 + 9.25 * growth) / 7500.0 +
                                           stamina * growth * 1.33) +
                                 baseDefenseEq;
        var magicPowerEquippedPet = CeilToInt(petLevel * mpPotential / 3400.0 +
                                              magic * growth * 0.5 +
                                              strength * 0.4 +
                                              con * 0.3 +
                                              stamina * 0.2) +
                                    baseMagicEq;
        var speedEquippedPet = CeilToInt(agility * speedPotential / 1000.0) + baseSpeedEq;
        // turtle_wall speed is cut to 80 percent, floored, with a minimum of 10.
        if (turtleWall) speedEquippedPet = Math.Max(10, (int)Math.Floor(speedEquippedPet * 0.8));

        // 决定神兽使用哪只模型（支持 override，未指定则自动分配）。
        var matrixPetModel = ResolveMatrixPetModel(ownerLevel, tier, petRole, tacticalArchetype, subIdx,
            starLevel, shenShouModelOverride, petSkillSlots, out var baseName);
        // Form is kept only for starred pets; unstarred pets always carry "none".
        var matrixPetForm = starLevel > 0 ? form : "none";
        // The pinned list is passed both to the pool builder and to the trimmer, and later marks
        // skills for the super-book count.
        var pinned = BuildPinnedSkillsForPet(lineupKey, slot, subIdx, tier.Score, starLevel, matrixPetModel, matrixPetForm, tacticalArchetype, matrixRole);
        var rawSkillPool = BuildRawSkillPoolForPet(tier, lineupKey, matrixPetModel, tacticalArchetype, pinned);
        // The result is trimmed to petSkillSlots entries using the role and trimStarLevel.
        var petSkills = TrimAndDowngradePetSkills(rawSkillPool, petRole, petSkillSlots, trimStarLevel, pinned);
        // Only the strongest speed skill present applies: ×1.3, ×1.2 or ×1.1. For example, speed
        // 300 with "高级敏捷" becomes 360. turtle_wall pets never get these, so their 0.8 cut stands.
        if (!turtleWall && petSkills.Contains("超级敏捷", StringComparer.Ordinal)) speedEquippedPet = (int)Math.Round(speedEquippedPet * 1.3);
        else if (!turtleWall && petSkills.Contains("高级敏捷", StringComparer.Ordinal)) speedEquippedPet = (int)Math.Round(speedEquippedPet * 1.2);
        else if (!turtleWall && petSkills.Contains("敏捷", StringComparer.Ordinal)) speedEquippedPet = (int)Math.Round(speedEquippedPet * 1.1);
        // This skill adds floor(con × growth × 2) on top of the computed HP.
        if (petSkills.Contains("净台妙谛", StringComparer.Ordinal))
        {
            maxHpEquippedPet += (int)Math.Floor(con * growth * 2.0);
        }
        // This bonus feeds magic damage only, not magic defense.
        var magicDamageBonusPet = petSkills.Contains("须弥真言", StringComparer.Ordinal)
            ? (int)Math.Floor(magic * 0.4)
            : 0;
        // Both values are 70 percent of magic power, floored. Magic damage has a minimum of 40 and
        // magic defense a minimum of 30.
        var magicDamagePet = Math.Max(40, (int)Math.Floor(magicPowerEquippedPet * 0.7) + magicDamageBonusPet);
        var magicDefensePet = Math.Max(30, (int)Math.Floor(magicPowerEquippedPet * 0.7));

        // pinnedSet gives IsSuperTierBook ordinal lookups against the pinned skills when counting
        // super-tier skills.
        var petCatalog = EnsurePetCatalogLoaded(null);
        var pinnedSet = new HashSet<string>(pinned, StringComparer.Ordinal);
        var ultimateSkillCount = petSkills.Count(s => IsSuperTierBook(petCatalog, s, pinnedSet));
        // Slots grow with owner level: 2 below 60, 4 below 100, 5 below 135, else 6. The tier's
        // pill count is capped by this value.
        var innerPillSlots = ownerLevel < 60 ? 2 : ownerLevel < 100 ? 4 : ownerLevel < 135 ? 5 : 6;
        var innerPillNameList = BuildInnerPillNames(Math.Min(tier.PetInnerPillCount, innerPillSlots), tier.PetInnerPillLevel, petRole);
        // This one model always gets element "火"; every other pet uses its slot's element.
        var petElement = string.Equals(matrixPetModel, "超级神兔", StringComparison.Ordinal) ? "火" : slot.PetElement;

        // PetId packs score, slot and sub index: score 88, slot 3, sub 1 give 950088031. Hit is
        // the larger of damage and round(damage × 1.25). The ATB rate is rounded to one decimal,
        // and all four owner cultivations take the same cultLevel.
        return new BenchmarkPetSnapshot
        {
            PetId = 950000000L + tier.Score * 1000L + slot.SlotIndex * 10L + subIdx,
            AuthCode = $"BM-{tier.Score}-{ownerLevel}-{slot.SlotIndex}-S{subIdx}",
            OwnerMemberId = ownerMemberId,
            SlotIndex = slot.SlotIndex,
            MatrixRole = matrixRole,
            IsActive = isActive,
            IsLianYao = lianYao,
            RarityZh = rarityZh,
            SuperSkillCount = ultimateSkillCount,
            InnerPills = innerPillNameList,
            Name = baseName,
            Model = matrixPetModel,
            PetRole = petRole,
            Element = petElement,
            Level = petLevel,
            Growth = growth,
            Constitution = con,
            Magic = magic,
            Strength = strength,
            Stamina = stamina,
            Agility = agility,
            MaxHp = maxHpEquippedPet,
            MaxMp = maxMpEquippedPet,
            Damage = damageEquippedPet,
            Hit = Math.Max(damageEquippedPet, (int)Math.Round(damageEquippedPet * 1.25)),
            Defense = defenseEquippedPet,
            MagicPower = magicPowerEquippedPet,
            MagicDamage = magicDamagePet,
            MagicDefense = magicDefensePet,
            Speed = speedEquippedPet,
            AtbEffectiveRate = Math.Round(
                BattleAtbConfigLoader.ComputeEffectiveRate(
                    speedEquippedPet,
                    BattleAtbConfigLoader.ComputeSpeedAnchor(petLevel)),
                1),
            OwnerAttackCultivation = cultLevel,
            OwnerMagicCultivation = cultLevel,
            OwnerPhysicalDefenseCultivation = cultLevel,
            OwnerMagicDefenseCultivation = cultLevel,
            SpiritStoneLevel = zhenMianLevel,
            Skills = petSkills,
            StarLevel = starLevel,
            Form = matrixPetForm,
            TacticalArchetype = tacticalArchetype,
            AttackPotential = attackPotential,
            DefensePotential = defensePotential,
            HpPotential = hpPotential,
            MpPotential = mpPotential,
            SpeedPotential = speedPotential,
            DodgePotential = dodgePotential,
            AllocatedPointsJson = allocatedPointsJson
        };
    }

    // ==================== 静态工具 ====================

    /// <summary>计算宝石数值。宝石等级越低效果越低，0 级不生效。</summary>
    public static int CalcGemValue(double coef, int gemLevel) =>
        gemLevel <= 0 ? 0 : (int)Math.Round(coef * gemLevel);

    /// <summary>计算精魄值。精魄石等级越低效果越低，0 级不生效。</summary>
    public static int CalcJingpoValue(double coef, int stoneLevel) =>
        stoneLevel <= 0 ? 0 : (int)Math.Round(coef * stoneLevel);

    /// <summary>
    /// A level of 135 or 175 also passes the 120 test, so IsLv120 is true whenever any flag is.
    /// </summary>
    public static (bool IsLv120, bool IsLv135, bool IsLv175) ResolveCharacterAscensionFlags(int level) =>
        (level >= 120,
         level >= 135,
         level >= 175);

    public static int ResolveCharacterCultivationCap(int level)
    {
        var (isLv120, isLv135, isLv175) = ResolveCharacterAscensionFlags(level);
        if (isLv120 || isLv135 || isLv175)
        {
            // From level 120 the cap is (level − 20) / 5 clamped to 21..25. For example, 120 gives
            // 20, raised to 21, and 150 gives 26, cut to 25.
            return Math.Clamp((level - 20) / 5, 21, 25);
        }
        // Below 120, integer division truncates: level 100 gives 16, and levels under 25 give 0.
        return Math.Clamp((level - 20) / 5, 0, 20);
    }

    public static int ResolvePetCultivationCap(int level)
    {
        var (isLv120, isLv135, isLv175) = ResolveCharacterAscensionFlags(level);
        if (isLv120 || isLv135 || isLv175)
        {
            // Pets reach the full cap of 25 at level 120, while the character cap rises gradually
            // to 25.
            return 25;
        }
        return Math.Clamp((level - 20) / 5, 0, 20);
    }

    public static (int OwnerAttack, int OwnerDefense, int Pet, int PetCap) ResolveCultivationLevels(int level, BenchmarkTierSpec tier)
    {
        var charCap = ResolveCharacterCultivationCap(level);
        var petCap = ResolvePetCultivationCap(level);
        // Owner attack is derived from the character cap, while owner defense is the character cap
        // itself.
        var ownerAttack = ComputeCultivationLevel(charCap, tier);
        var ratio = tier.Score switch { <= 15 => 0.0, <= 30 => 0.5, <= 50 => 0.65, <= 60 => 0.78, <= 70 => 0.86, <= 80 => 0.88, <= 86 => 0.95, _ => 1.0 };
        // Scores of 90 and up get the full pet cap. Below that, the cap is scaled by the tier's
        // ratio and the score band ratio. For example, cap 16, CultivationRatio 0.9 and score 75
        // (0.88) give 12.67, rounded to 13.
        var pet = tier.Score >= 90 ? petCap : Math.Clamp((int)Math.Round(petCap * tier.CultivationRatio * ratio, MidpointRounding.AwayFromZero), 0, petCap);
        return (OwnerAttack: ownerAttack, OwnerDefense: charCap, Pet: pet, PetCap: petCap);
    }

    /// <summary>
    /// 计算分系统辅助技能等级与等级上限。
    /// 辅助技能等级按档位强化比例生成；能力上限跟随档位折扣。
    /// </summary>
    public static (int OuterSkill, int InnerSkill, int OuterAbilityCap, int InnerAbilityCap, int OuterCap, int InnerCap) ResolveAssistSkillLevels(int level, BenchmarkTierSpec tier)
    {
        // Outer cap is level + 20 up to 140, so level 100 gives 120. Inner cap is 0 below 60,
        // level / 3 up to 119, 50 up to 174, then 60.
        var outerCap = level < 120 ? Math.Clamp(level + 20, 0, 140) : 140;
        var innerCap = level < 60 ? 0 : level < 120 ? Math.Clamp(level / 3, 0, 40) : level < 175 ? 50 : 60;

        // Clamped so an out-of-range strengthen ratio cannot push skill levels past their caps.
        var skillStrengthRatio = Math.Clamp(tier.StrengthenSkillRatio, 0.0, 1.0);
        var innerRatio = tier.Score switch { <= 15 => 0.0, <= 30 => 0.6, <= 50 => 0.7, <= 60 => 0.76, <= 70 => 0.85, <= 80 => 0.92, <= 86 => 0.95, _ => 1.0 };

        var abilityCapRatio = tier.Score switch { <= 30 => 0.0, <= 50 => 0.15, <= 60 => 0.35, <= 70 => 0.55, <= 80 => 0.75, <= 86 => 0.9, _ => 1.0 };
        var outerSkillLevel = Math.Clamp((int)Math.Round(outerCap * skillStrengthRatio, MidpointRounding.AwayFromZero), 0, outerCap);
        // The inner skill level is scaled from outerCap, not innerCap, and clamped to outerCap.
        // For example, outerCap 140, ratio 0.8 and innerRatio 0.92 give 103.
        var innerSkillLevel = Math.Clamp((int)Math.Round(outerCap * skillStrengthRatio * innerRatio, MidpointRounding.AwayFromZero), 0, outerCap);

        // One ability cap, taken from innerCap, is returned for both the outer and inner ability
        // caps. It is 0 below level 60 or at scores of 30 and less.
        var abilityCap = Math.Clamp((int)Math.Round(innerCap * abilityCapRatio, MidpointRounding.AwayFromZero), 0, innerCap);

        return (OuterSkill: outerSkillLevel, InnerSkill: innerSkillLevel, OuterAbilityCap: abilityCap, InnerAbilityCap: abilityCap, OuterCap: outerCap, InnerCap: innerCap);
    }


    // ==================== 神兽配额与派发池 ====================

    /// <summary>
    /// 每名成员的参战神兽数量（1~4），按角色等级分段（≤39、40~89、≥90）与档位分派。
    /// </summary>
    public static int ResolveTargetPetCountPerMember(int charLevel, int tierScore) =>
        charLevel <= 39
            ? (tierScore switch
            {
                <= 50 => 1,
                <= 70 => 2,
                <= 86 => 3,
                _ => 4
            })
            : charLevel <= 89
            ? (tierScore switch
            {
                <= 30 => 1,
                <= 60 => 2,
                <= 70 => 3,
                _ => 4
            })
            : tierScore switch
        {
            <= 30 => 1,
            <= 50 => 2,
            <= 70 => 3,
            _ => 4
        };

    /// <summary>
    /// 全队神兽配额：档位 50 以下或角色 39 级及以下为 0；
    /// 否则取等级上限与档位配额中的较小值。
    /// </summary>
    public static int ResolveSquadShenShouQuota(int ownerLevel, int tierScore)
    {
        // Low tiers and low levels get no grants before any table is read.
        if (tierScore <= 50 || ownerLevel <= 39) return 0;
        // The base cap is also 0 for levels 40–59, which the next check returns early.
        var baseShenShouQuotaCap = ownerLevel switch
        {
            < 60 => 0,
            < 80 => 1,
            < 100 => 2,
            < 120 => 3,
            < 140 => 4,
            < 150 => 5,
            < 170 => 7,
            _ => 10
        };
        if (baseShenShouQuotaCap <= 0) return 0;
        // The final quota is the smaller of the base cap and the tier table. For example, owner
        // 175 at score 65 gives min(10, 5) = 5. Scores above 86 use the base cap unchanged.
        var tierQuota = tierScore switch
        {
            <= 60 => ownerLevel switch { < 100 => 1, < 140 => 2, < 150 => 3, _ => 4 },
            <= 70 => ownerLevel switch { < 80 => 1, < 100 => 2, < 120 => 3, < 140 => 4, _ => 5 },
            <= 80 => ownerLevel switch { < 80 => 1, < 100 => 2, < 120 => 3, < 140 => 4, < 150 => 5, < 170 => 6, _ => 7 },
            <= 86 => ownerLevel switch { < 80 => 1, < 100 => 2, < 120 => 3, < 140 => 4, < 150 => 5, < 170 => 7, _ => 8 },
            _ => baseShenShouQuotaCap,
        };

        return Math.Min(baseShenShouQuotaCap, tierQuota);
    }

    /// <summary>
    /// 基于当前阵容识别构建神兽授予集合（即 <see cref="BuildShenShouGrantPlan"/> 的位点集合）。
    /// </summary>
    public static HashSet<(int SlotIndex, int SubSlotIndex)> BuildShenShouGrantSet(
        int ownerLevel, int tierScore, IReadOnlyList<BenchmarkPartySlotTemplate> partySlots)
    {
        // Computes the per-member limit and matches the lineup here, so callers get exactly the
        // positions the plan would fill.
        var petsPerMember = ResolveTargetPetCountPerMember(ownerLevel, tierScore);
        var lineup = TryMatchActiveLineupBySlots(partySlots);
        var plan = BuildShenShouGrantPlan(ownerLevel, tierScore, lineup, partySlots, petsPerMember);
        return plan.Keys.ToHashSet();
    }

    /// <summary>按槽位门派顺序匹配已配置的阵容；无匹配或读取失败时返回 null。</summary>
    private static BenchmarkLineupSpec? TryMatchActiveLineupBySlots(IReadOnlyList<BenchmarkPartySlotTemplate> partySlots)
    {
        // The signature is the schools joined by "|" in slot-index order. Only an exact ordinal
        // match counts, and the first matching spec wins.
        if (partySlots.Count == 0) return null;
        var signature = string.Join("|", partySlots.OrderBy(s => s.SlotIndex).Select(s => s.School));
        // Any exception while reading lineup specs is swallowed and treated as no match.
        try
        {
            foreach (var spec in Default.GetAllLineupSpecs())
            {
                var candidate = string.Join("|", spec.PartySlots.OrderBy(s => s.SlotIndex).Select(s => s.School));
                if (string.Equals(signature, candidate, StringComparison.Ordinal)) return spec;
            }
        }
        catch
        {
            // 阵容配置不可用时视为无匹配
        }
        return null;
    }

    /// <summary>
    /// 基于 <paramref name="lineup"/> 在所有 (slot,sub) 位点上预先决定神兽类型与星阶，
    /// 与 <see cref="BuildShenShouGrantSet"/> 共享同一份逻辑。
    /// 档位 &lt;85：按主派发队列全部授予 1 星神兽；
    /// 档位 ≥85：高星阶（≥2）按备用队列派发，剩余配额按主派发队列授予 1 星神兽。
    /// </summary>
    public static Dictionary<(int SlotIndex, int SubSlotIndex), ShenShouAssignment> BuildShenShouGrantPlan(
        int ownerLevel,
        int tierScore,
        BenchmarkLineupSpec? lineup,
        IReadOnlyList<BenchmarkPartySlotTemplate> partySlots,
        int petsPerMember)
    {
        var plan = new Dictionary<(int, int), ShenShouAssignment>();
        var quota = ResolveSquadShenShouQuota(ownerLevel, tierScore);
        // No quota or no slots yields an empty plan rather than null.
        if (quota <= 0 || partySlots.Count == 0) return plan;
        var allowedSlotIndices = new HashSet<int>(partySlots.Select(s => s.SlotIndex));
        // Sub indices 0..3 are allowed; petsPerMember outside 1..4 is clamped first.
        var maxSubSlotIndex = Math.Clamp(petsPerMember, 1, 4) - 1;

        var (primaryQueue, backupQueue) = ResolveDispatchQueues(lineup, partySlots);
        // Below score 85, every grant is 1-star and taken from the primary queue. Positions
        // outside the party, sub indices past the limit and repeated keys are skipped. If the
        // queue runs out first, fewer than quota pets are granted.
        if (tierScore < 85)
        {
            var assigned = 0;
            foreach (var e in primaryQueue.OrderBy(e => e.Priority))
            {
                if (assigned >= quota) break;
                if (!allowedSlotIndices.Contains(e.SlotIndex) || e.SubSlotIndex > maxSubSlotIndex) continue;
                var key = (e.SlotIndex, e.SubSlotIndex);
                if (plan.ContainsKey(key)) continue;
                // Models outside the low-tier pool are replaced by "超级神狗". Form is "magic" only
                // for models in the magic pool.
                var model = LowTier1StarShenShouPool.Contains(e.Model) ? e.Model : "超级神狗";
                var form = LowTier1StarMagicShenShouPool.Contains(model) ? "magic" : "physic";
                // The last argument is the 1-based grant order.
                plan[key] = new ShenShouAssignment(e.SlotIndex, e.SubSlotIndex, model, form, 1, e.TacticalArchetype, ++assigned);
            }
            return plan;
        }

        // Star levels are filled highest first, so the earliest backup-queue entries receive the
        // highest stars.
        var starLevels = new int[quota];

        if (tierScore < 90)
        {
            // Scores 85–89: 60 percent of the quota, rounded and at least 1, get 2 stars, the rest
            // 1. Quota 5 gives 2,2,2,1,1.
            var lowQuota = Math.Clamp((int)Math.Round(quota * 0.6, MidpointRounding.AwayFromZero), 1, quota);
            for (var qi = 0; qi < quota; qi++)
                starLevels[qi] = qi < lowQuota ? 2 : 1;
        }
        else if (tierScore < 95)
        {
            // Scores 90–94: ceil(quota / 3) get 3 stars, the rest 2. Quota 7 gives three 3-star
            // and four 2-star grants.
            var threeStarQuota = Math.Clamp((quota + 2) / 3, 1, quota); // ceil(quota/3)
            for (var qi = 0; qi < quota; qi++) starLevels[qi] = qi < threeStarQuota ? 3 : 2;
        }
        else if (tierScore < 99)
        {
            // Scores 95–98: ceil(quota × 0.8) get 3 stars. Quota 7 gives 5.6, rounded up to 6.
            var threeStarQuota = Math.Clamp((int)Math.Ceiling(quota * 0.8), 1, quota);
            for (var qi = 0; qi < quota; qi++) starLevels[qi] = qi < threeStarQuota ? 3 : 2;
        }
        else
        {
            for (var qi = 0; qi < quota; qi++) starLevels[qi] = 3;
        }

        // From score 90 every level is at least 2, so the one-star pass below applies only to
        // scores 85–89.
        var highStarCount = starLevels.Count(s => s >= 2);
        var oneStarCount = quota - highStarCount;
        var highAssigned = 0;
        // Backup entries keep their own model and form, and each takes the next star level in
        // order. High-star places left empty are not moved into the one-star count.
        foreach (var e in backupQueue.OrderBy(c => c.Priority))
        {
            if (highAssigned >= highStarCount) break;
            if (!allowedSlotIndices.Contains(e.SlotIndex) || e.SubSlotIndex > maxSubSlotIndex) continue;
            var key = (e.SlotIndex, e.SubSlotIndex);
            if (plan.ContainsKey(key)) continue;
            var starLevel = starLevels[highAssigned];
            plan[key] = new ShenShouAssignment(e.SlotIndex, e.SubSlotIndex, e.Model, e.Form, starLevel, e.TacticalArchetype, highAssigned + 1);
            highAssigned++;
        }

        // The 1-star pass uses the primary queue with the low-tier model fallback. It skips keys
        // already granted by the backup pass, and its order numbers continue after the high-star
        // ones.
        if (oneStarCount > 0)
        {
            var oneStarAssigned = 0;
            foreach (var e in primaryQueue.OrderBy(c => c.Priority))
            {
                if (oneStarAssigned >= oneStarCount) break;
                if (!allowedSlotIndices.Contains(e.SlotIndex) || e.SubSlotIndex > maxSubSlotIndex) continue;
                var key = (e.SlotIndex, e.SubSlotIndex);
                if (plan.ContainsKey(key)) continue;
                var model = LowTier1StarShenShouPool.Contains(e.Model) ? e.Model : "超级神狗";
                var form = LowTier1StarMagicShenShouPool.Contains(model) ? "magic" : "physic";
                plan[key] = new ShenShouAssignment(e.SlotIndex, e.SubSlotIndex, model, form, 1, e.TacticalArchetype, highAssigned + oneStarAssigned + 1);
                oneStarAssigned++;
            }
        }
        return plan;
    }


}
