/*
 * Runs an offline, turn-based TTK benchmark for one encounter against every standard party tier,
 * without a real battle engine. SimulateReport normalises the request, resolves the encounter and
 * its target round band, then calls RunOfflineTierTrials once per tier key. Each trial assembles a
 * fresh enemy lineup and plays it through SimulateSingleBattle. Ally and enemy actions mutate
 * shared SimUnit instances through the ComputePhysDamage and ComputeMagDamage formulas.
 * BuildSimReturn condenses the final party state, and the per-tier statistics are graded by
 * BenchmarkDiagnosticEvaluator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Battle.EncounterV2;
using Lordemex.SharedLogic.GameplayProcess;

namespace Lordemex.SharedLogic.DirectorBenchmark;

/// <summary>
/// 服务端无头纯回合战斗离线模拟（先离线覆盖，禁止接入真实 PvE 链路）。
/// </summary>
public sealed class HeadlessBenchmarkSimulator
{
    /// <summary>
    /// Profile, encounter and gameplay configs are fixed at construction; the simulator holds no
    /// other state, so reports depend only on these and the request.
    /// </summary>
    private readonly BenchmarkProfilesConfigDomain _profiles;
    private readonly EncounterConfigDomainV2 _encounters;
    private readonly GameplaysConfigDomain _gameplays;

    public HeadlessBenchmarkSimulator(
        BenchmarkProfilesConfigDomain? profiles = null,
        EncounterConfigDomainV2? encounters = null,
        GameplaysConfigDomain? gameplays = null)
    {
        // Each omitted config falls back to a default. _encounters is assigned before _gameplays
        // so the fallback gameplay domain wraps the same encounter config the simulator uses.
        _profiles = profiles ?? BenchmarkProfilesConfigDomain.Default;
        _encounters = encounters ?? EncounterConfigDomainV2.Default;
        _gameplays = gameplays ?? new GameplaysConfigDomain(null, _encounters, null, null);
    }

    /// <summary>执行离线 TTK 实验；不访问数据库、不广播、不写战报。</summary>
    public BenchmarkTtkReportDto SimulateReport(BenchmarkTtkRequestDto request)
    {
        // A null request throws; every other bad input is clamped or reported in the returned DTO.
        ArgumentNullException.ThrowIfNull(request);

        // Non-positive levels become 69 and the result is clamped to 1..200, so 0 gives 69 and 250
        // gives 200. Star works the same way: 0 becomes 1, and 15 is capped at 10.
        var level = Math.Clamp(request.Level <= 0 ? 69 : request.Level, 1, 200);
        var battleCount = BenchmarkDiagnosticEvaluator.ClampBattleCount(request.BattleCount);
        var ringIndex = Math.Max(1, request.RingIndex);
        var star = Math.Clamp(request.Star <= 0 ? 1 : request.Star, 1, 10);

        // A failed resolve returns a red report with no tiers, echoing the requested id and the
        // clamped parameters.
        if (!BenchmarkDiagnosticEvaluator.TryResolveEncounterId(request, _encounters, _gameplays,
                out var encounterId, out var encounter, out var failMessage))
        {
            return new BenchmarkTtkReportDto
            {
                ResolvedEncounterId = request.EncounterId ?? string.Empty,
                RequestedEncounterId = request.EncounterId,
                GameplayId = request.GameplayId,
                Level = level,
                BattleCount = battleCount,
                RingIndex = ringIndex,
                Star = star,
                UsedRealBattleEngine = false,
                OverallStatusColor = "red",
                OverallVerdictZh = failMessage ?? "敌群未找到",
                ErrorMessage = failMessage,
            };
        }

        // The category and target round band come from the encounter, gameplay and star. They are
        // mapped to a grade and an anchor tier, which feed the overall verdict.
        var (catKey, catLabelZh, targetMin, targetMax) =
            BenchmarkDiagnosticEvaluator.ClassifyEncounterTarget(encounter!, request.GameplayId, star);
        var (gradeCode, gradeLabelZh) =
            BenchmarkDiagnosticEvaluator.ResolveTargetRoundGrade(catKey, targetMin, targetMax);
        var (anchorKey, anchorLabelZh) = BenchmarkDiagnosticEvaluator.ResolveAnchorTierForGrade(gradeCode);

        // All five party slots use the same clamped level.
        var partyLevels = new[] { level, level, level, level, level };
        var tierResults = new List<BenchmarkTtkTierResultDto>(BenchmarkProfilesConfigDomain.StandardTierKeys.Length);

        // Each standard tier runs independently against the same encounter and parameters, and its
        // results are appended in tier-key order.
        foreach (var tierKey in BenchmarkProfilesConfigDomain.StandardTierKeys)
        {
            var snapshot = _profiles.ComputeBenchmarkPartySnapshot(level, tierKey);
            var spec = _profiles.GetTierSpec(tierKey);
            // Label and score from the tier spec take precedence; the snapshot values are used
            // only when no spec exists for the key.
            var tierLabelZh = spec?.LabelZh ?? snapshot.TierLabelZh;
            var tierScore = spec?.Score ?? snapshot.TierScore;

            var tierResult = RunOfflineTierTrials(
                encounterId, partyLevels, ringIndex, star, battleCount,
                snapshot, tierKey, tierLabelZh, tierScore,
                catKey, targetMin, targetMax);
            tierResults.Add(tierResult);
        }

        var (overallColor, overallVerdict) = BenchmarkDiagnosticEvaluator.EvaluateOverallReport(
            catLabelZh, targetMin, targetMax, tierResults, gradeLabelZh, anchorLabelZh);

        return new BenchmarkTtkReportDto
        {
            ResolvedEncounterId = encounterId,
            RequestedEncounterId = request.EncounterId,
            GameplayId = request.GameplayId,
            EncounterDisplayName = encounter!.DisplayName,
            EncounterCategory = catKey,
            EncounterCategoryLabelZh = catLabelZh,
            TargetMinRounds = targetMin,
            TargetMaxRounds = targetMax,
            TargetRoundGradeCode = gradeCode,
            TargetRoundGradeLabelZh = gradeLabelZh,
            TargetAnchorTierKey = anchorKey,
            TargetAnchorTierLabelZh = anchorLabelZh,
            RoundGradeScale = BenchmarkDiagnosticEvaluator.FiveLevelRoundGrades,
            Level = level,
            BattleCount = battleCount,
            RingIndex = ringIndex,
            Star = star,
            UsedRealBattleEngine = false,
            OverallStatusColor = overallColor,
            OverallVerdictZh = overallVerdict,
            Tiers = tierResults,
            EvaluatedAtUtc = DateTimeOffset.UtcNow,
        };
    }

    /// <summary>每档独立固定敌群跑 battleCount 场，统计平均/P90 回合。</summary>
    private BenchmarkTtkTierResultDto RunOfflineTierTrials(
        string encounterId,
        int[] partyLevels,
        int ringIndex,
        int star,
        int battleCount,
        BenchmarkPartySnapshot party,
        string tierKey,
        string tierLabelZh,
        int tierScore,
        string catKey,
        double targetMin,
        double targetMax)
    {
        // Samples and running sums cover only battles whose lineup was assembled, so every average
        // divides by roundSamples.Count rather than battleCount.
        var roundSamples = new List<double>(battleCount);
        var winCount = 0;
        double partyDeathRateSum = 0;
        double hpRemainingSum = 0;
        double mpRemainingSum = 0;
        // The star multiplier is computed once and applied to every enemy slot in every battle of
        // this tier.
        var starMult = BenchmarkDiagnosticEvaluator.StarScalingMultiplier(star);

        for (var i = 0; i < battleCount; i++)
        {
            // The seed depends only on tier score and battle index, so runs are repeatable: tier
            // score 3 and battle 2 give 10000 + 2991 + 62 = 13053. The same Random drives lineup
            // assembly and the battle, so assembly draws shift the battle rolls.
            var battleRng = new Random(10_000 + tierScore * 997 + i * 31);
            IReadOnlyList<EncounterSlotComputedSnapshot> enemySlots;
            if (!_encounters.TryAssembleBattleLineup(
                    encounterId, partyLevels, 5, out _, out _, out enemySlots, out _,
                    ringIndex, battleRng, party.RequestedLevel, false))
            {
                // The first assembly failure stops the loop and keeps the samples already
                // collected. A failure on the first battle leaves no samples at all.
                break;
            }

            var (totalRounds, victory, deadCount, hpPct, mpPct) =
                SimulateSingleBattle(party, enemySlots, starMult, battleRng);
            roundSamples.Add(totalRounds);
            if (victory)
            {
                winCount++;
            }

            // Each battle adds its fraction of five dead members, so two deaths add 0.4. Scaling
            // the sum by 100 over the count gives a percentage.
            partyDeathRateSum += deadCount / 5.0;
            hpRemainingSum += hpPct;
            mpRemainingSum += mpPct;
        }

        // With no samples, the tier is reported red with zero battles and no statistics.
        if (roundSamples.Count == 0)
        {
            return new BenchmarkTtkTierResultDto
            {
                TierKey = tierKey,
                TierLabelZh = tierLabelZh,
                TierScore = tierScore,
                BattleCount = 0,
                StatusColor = "red",
                VerdictZh = "离线模拟失败：敌群槽位装配返回空。",
            };
        }

        // Sorting lets min and max be read from the ends and gives ComputeP90 an ordered list.
        roundSamples.Sort();
        var avgRounds = Math.Round(roundSamples.Average(), 2, MidpointRounding.AwayFromZero);
        var p90Rounds = BenchmarkDiagnosticEvaluator.ComputeP90(roundSamples);
        var minRounds = Math.Round(roundSamples[0], 2, MidpointRounding.AwayFromZero);
        var maxRounds = Math.Round(roundSamples[^1], 2, MidpointRounding.AwayFromZero);
        var winRatePct = Math.Round(winCount * 100.0 / roundSamples.Count, 1, MidpointRounding.AwayFromZero);
        var partyDeathRatePct = Math.Round(partyDeathRateSum * 100.0 / roundSamples.Count, 1, MidpointRounding.AwayFromZero);
        var hpAvg = Math.Round(hpRemainingSum / roundSamples.Count, 1, MidpointRounding.AwayFromZero);
        var mpAvg = Math.Round(mpRemainingSum / roundSamples.Count, 1, MidpointRounding.AwayFromZero);

        var (status, verdict) = BenchmarkDiagnosticEvaluator.EvaluateTierVerdict(
            tierKey, tierLabelZh, catKey, targetMin, targetMax,
            avgRounds, p90Rounds, winRatePct, partyDeathRatePct);

        // The tier's own grade comes from its average rounds only, unlike the verdict, which also
        // weighs P90, win rate and deaths.
        var (tierGradeCode, tierGradeLabelZh) = BenchmarkDiagnosticEvaluator.ClassifyRoundGrade(avgRounds);

        return new BenchmarkTtkTierResultDto
        {
            TierKey = tierKey,
            TierLabelZh = tierLabelZh,
            TierScore = tierScore,
            BattleCount = roundSamples.Count,
            AvgRounds = avgRounds,
            P90Rounds = p90Rounds,
            MinRounds = minRounds,
            MaxRounds = maxRounds,
            WinRatePct = winRatePct,
            PartyDeathRatePct = partyDeathRatePct,
            AvgHpRemainingPct = hpAvg,
            AvgMpRemainingPct = mpAvg,
            StatusColor = status,
            RoundGradeCode = tierGradeCode,
            RoundGradeLabelZh = tierGradeLabelZh,
            VerdictZh = verdict,
        };
    }

    /// <summary>简化无头回合：法系近似敌血线 + 30 回合收口（平均/P90 与真实引擎对齐目标）。</summary>
    private static (double TotalRounds, bool Victory, int PartyDeadCount, double HpRemainingPct, double MpRemainingPct)
        SimulateSingleBattle(
            BenchmarkPartySnapshot party,
            IReadOnlyList<EncounterSlotComputedSnapshot> enemySlots,
            double starMult,
            Random rng)
    {
        // Members and pets become fresh mutable units for every battle, so no damage carries
        // between battles.
        var allies = new List<SimUnit>(10);
        foreach (var m in party.Members)
        {
            // Main members get no crit, combo or Xumi flags, so their basic attacks always land a
            // single unmultiplied hit.
            allies.Add(new SimUnit
            {
                IsPlayerSide = true,
                IsPet = false,
                Role = m.Role,
                Hp = m.MaxHp,
                MaxHp = m.MaxHp,
                Mp = m.MaxMp,
                MaxMp = m.MaxMp,
                Damage = m.Damage,
                Defense = m.Defense,
                MagicDamage = m.MagicDamage,
                MagicDefense = m.MagicDefense,
                Speed = m.Speed,
                AttackCult = m.AttackCultivation,
                MagicCult = m.MagicCultivation,
                PhysDefCult = m.PhysicalDefenseCultivation,
                MagDefCult = m.MagicDefenseCultivation,
                SkillLevel = m.SchoolSkillLevel,
            });
        }

        foreach (var p in party.Pets)
        {
            allies.Add(new SimUnit
            {
                IsPlayerSide = true,
                IsPet = true,
                Role = p.PetRole == "mage" ? "pet_mage" : "pet_phys",
                Hp = p.MaxHp,
                MaxHp = p.MaxHp,
                Mp = p.MaxMp,
                MaxMp = p.MaxMp,
                Damage = p.Damage,
                Defense = p.Defense,
                MagicDamage = p.MagicDamage,
                MagicDefense = p.MagicDefense,
                Speed = p.Speed,
                AttackCult = p.OwnerAttackCultivation,
                MagicCult = p.OwnerMagicCultivation,
                PhysDefCult = p.OwnerPhysicalDefenseCultivation,
                MagDefCult = p.OwnerMagicDefenseCultivation,
                SkillLevel = p.Level,
                HasCrit = p.Skills.Any(s => s.Contains("必杀", StringComparison.Ordinal) || s.Contains("法术暴击", StringComparison.Ordinal)),
                HasCombo = p.Skills.Any(s => s.Contains("连击", StringComparison.Ordinal)),
                HasXumi = p.Skills.Contains("须弥真言", StringComparer.Ordinal),
            });
        }

        var enemies = new List<SimUnit>(enemySlots.Count);
        foreach (var s in enemySlots)
        {
            var mult = starMult;
            // HP scales fully with the star multiplier, but damage scales at 65% of the excess.
            // With a multiplier of 1.4, 10000 HP becomes 14000, and 500 damage becomes 500 × 1.26
            // = 630. The floors of 100 HP and 40 damage apply after scaling.
            var hp = Math.Max(100, (int)Math.Round(s.MaxHp * mult));
            var dmg = Math.Max(40, (int)Math.Round(s.Damage * (1 + (mult - 1) * 0.65)));
            var mag = Math.Max(40, (int)Math.Round(s.MagicDamage * (1 + (mult - 1) * 0.65)));
            enemies.Add(new SimUnit
            {
                IsPlayerSide = false,
                Role = s.Role == SlotRole.Boss ? "boss" : "mob",
                Hp = hp,
                MaxHp = hp,
                Mp = Math.Max(200, s.MaxMp),
                MaxMp = Math.Max(200, s.MaxMp),
                Damage = dmg,
                Defense = s.Defense,
                MagicDamage = mag,
                MagicDefense = s.MagicDefense,
                Speed = s.Speed,
                AttackCult = s.AttackCultivation,
                MagicCult = s.MagicCultivation,
                PhysDefCult = s.DefenseCultivation,
                MagDefCult = s.MagicDefenseCultivation,
                SkillLevel = s.Level,
                IsNeutralProtected = s.Role == SlotRole.NeutralProtected,
                PhysTakenMult = s.PhysDamageTakenMultiplier <= 0 ? 1d : s.PhysDamageTakenMultiplier,
                MagTakenMult = s.MagDamageTakenMultiplier <= 0 ? 1d : s.MagDamageTakenMultiplier,
            });
        }

        // Battles unresolved after 30 rounds count as 30 rounds and a loss.
        var roundLimit = 30;
        var actualRounds = 0;
        var victory = false;
        var lastAliveRatio = 0d;

        for (var round = 1; round <= roundLimit; round++)
        {
            // Turn order is speed jittered by ±10%, and each unit's key is drawn once per round.
            // The list is a snapshot, so units killed earlier in the round stay in it and are
            // skipped by the HP check below.
            var all = allies.Concat(enemies).Where(u => u.Hp > 0 && !u.IsNeutralProtected).OrderByDescending(u => u.Speed * (0.9 + rng.NextDouble() * 0.2)).ToList();
            var participants = Math.Max(1, all.Count);
            var actedCount = 0;
            foreach (var actor in all)
            {
                if (actor.Hp <= 0)
                {
                    continue;
                }

                // actedCount also counts units that spend their turn resting or sealed, because it
                // measures how far into the round the battle got.
                actedCount++;

                // Rest is consumed before seal, so a unit that is both resting and sealed spends
                // this turn only on rest.
                if (actor.RestRounds > 0)
                {
                    actor.RestRounds--;
                    continue;
                }

                if (actor.SealedRounds > 0)
                {
                    actor.SealedRounds--;
                    continue;
                }

                if (actor.IsPlayerSide)
                {
                    ExecuteAllyAction(actor, allies, enemies, rng);
                }
                else
                {
                    ExecuteEnemyAction(actor, allies, rng);
                }

                // The end check runs after every single action, so a battle can finish mid-round.
                // The party loses only when all non-pet members are dead, even if pets survive.
                var enemyAlive = enemies.Any(e => !e.IsNeutralProtected && e.Hp > 0);
                var allyMainAlive = allies.Where(a => !a.IsPet).Any(a => a.Hp > 0);
                if (!enemyAlive || !allyMainAlive)
                {
                    victory = !enemyAlive;
                    // The final round counts as the fraction of participants that had acted,
                    // floored at 0.2. Ending in round 3 after 4 of 10 units acted gives 2 + 0.4 =
                    // 2.4; after 1 of 10 it gives 2.2.
                    lastAliveRatio = Math.Clamp(actedCount / (double)participants, 0.2, 1.0);
                    var totalRounds = round - 1 + lastAliveRatio;
                    return BuildSimReturn(allies, totalRounds, victory);
                }
            }

            actualRounds = round;
        }

        return BuildSimReturn(allies, actualRounds, victory);
    }

    private static void ExecuteAllyAction(SimUnit actor, List<SimUnit> allies, List<SimUnit> enemies, Random rng)
    {
        // Targets are taken in lineup order, so single-target branches always hit the first living
        // non-protected enemy.
        var aliveEnemies = enemies.Where(e => e.Hp > 0 && !e.IsNeutralProtected).ToList();
        if (aliveEnemies.Count == 0)
        {
            return;
        }

        switch (actor.Role)
        {
            case "healer_support":
            {
                // The heal picks up to four living main members below 72% HP, lowest ratio first,
                // and never pets. With skill 100 and magic cultivation 20, each is healed (500 +
                // 180) × 1.2 = 816, capped at max HP.
                var lowAllies = allies.Where(a => !a.IsPet && a.Hp > 0 && a.Hp < a.MaxHp * 0.72).OrderBy(a => (double)a.Hp / a.MaxHp).Take(4).ToList();
                if (lowAllies.Count > 0 && actor.Mp >= 60)
                {
                    actor.Mp -= 60;
                    var heal = (int)Math.Round((actor.SkillLevel * 5.0 + 180) * (1 + actor.MagicCult * 0.01));
                    foreach (var ally in lowAllies)
                    {
                        ally.Hp = Math.Min(ally.MaxHp, ally.Hp + heal);
                    }

                    break;
                }

                if (actor.Mp >= 50)
                {
                    actor.Mp -= 50;
                    foreach (var e in aliveEnemies.Take(5))
                    {
                        // This AoE skips ComputeMagDamage, so enemy defense and cultivation are
                        // ignored. With skill 100 and magic damage 900, (450 + 495) × 0.85 rounds
                        // to 803 per target, with a floor of 40.
                        var dmg = (int)Math.Round((actor.SkillLevel * 4.5 + actor.MagicDamage * 0.55) * 0.85);
                        e.Hp = Math.Max(0, e.Hp - Math.Max(40, dmg));
                    }

                    break;
                }

                ExecuteBasicAttack(actor, aliveEnemies[0], rng);
                break;
            }
            case "seal_control":
            {
                // Only a boss that is not already sealed can be sealed. Success costs 45 MP,
                // happens with 65% chance, and makes the boss skip its next two turns.
                var boss = aliveEnemies.FirstOrDefault(e => e.Role == "boss" && e.SealedRounds == 0);
                if (boss != null && actor.Mp >= 45 && rng.NextDouble() < 0.65)
                {
                    actor.Mp -= 45;
                    boss.SealedRounds = 2;
                    break;
                }

                if (actor.Mp >= 35)
                {
                    actor.Mp -= 35;
                    var target = aliveEnemies[0];
                    var dmg = ComputeMagDamage(actor, target, 1.05, rng);
                    target.Hp = Math.Max(0, target.Hp - dmg);
                    break;
                }

                ExecuteBasicAttack(actor, aliveEnemies[0], rng);
                break;
            }
            case "fixed_support":
            {
                if (actor.Mp >= 55)
                {
                    actor.Mp -= 55;
                    foreach (var e in aliveEnemies.Take(5))
                    {
                        // Magic cultivation is compared with each target's magic defense
                        // cultivation at 1% per point. With skill 100, damage 1000 and a +10
                        // cultivation gap, (420 + 400 + 120) × 1.1 = 1034, with a floor of 60.
                        var dmg = (int)Math.Round((actor.SkillLevel * 4.2 + actor.Damage * 0.4 + 120) * (1 + (actor.MagicCult - e.MagDefCult) * 0.01));
                        e.Hp = Math.Max(0, e.Hp - Math.Max(60, dmg));
                    }

                    break;
                }

                ExecuteBasicAttack(actor, aliveEnemies[0], rng);
                break;
            }
            case "phys_burst":
            {
                var primary = aliveEnemies[0];
                // Below half HP with 45 MP, the unit lands up to three hits at 0.88, 1 and 1.15 on
                // one target, then rests for its next turn. The hits stop once the target dies.
                if (actor.Hp < actor.MaxHp * 0.5 && actor.Mp >= 45)
                {
                    actor.Mp -= 45;
                    actor.RestRounds = 1;
                    foreach (var mult in new[] { 0.88d, 1d, 1.15d })
                    {
                        if (primary.Hp <= 0)
                        {
                            primary = enemies.FirstOrDefault(e => e.Hp > 0 && !e.IsNeutralProtected) ?? primary;
                            break;
                        }

                        var dmg = ComputePhysDamage(actor, primary, mult, rng);
                        primary.Hp = Math.Max(0, primary.Hp - dmg);
                    }

                    break;
                }

                // Two hits happen with 55% chance when the unit has combo, and the second hit
                // deals 0.75×. Each hit doubles with 20% chance when it has crit, and hits stop
                // once the target dies.
                var combo = actor.HasCombo && rng.NextDouble() < 0.55 ? 2 : 1;
                for (var i = 0; i < combo && primary.Hp > 0; i++)
                {
                    var mult = (actor.HasCrit && rng.NextDouble() < 0.2 ? 2d : 1d) * (i == 1 ? 0.75 : 1d);
                    var dmg = ComputePhysDamage(actor, primary, mult, rng);
                    primary.Hp = Math.Max(0, primary.Hp - dmg);
                }

                break;
            }
            case "mage_aoe":
            {
                if (actor.Mp >= 60)
                {
                    actor.Mp -= 60;
                    // The target count grows by one per 35 skill levels, within 3..7, and is
                    // capped by the number of living enemies. More targets lower the per-target
                    // multiplier: skill 70 gives 5 targets at 0.70, and skill 140 gives 7 at 0.55,
                    // the floor. Two living enemies give 0.94, clamped to 0.90.
                    var k = Math.Min(aliveEnemies.Count, Math.Clamp(3 + actor.SkillLevel / 35, 3, 7));
                    var mult = Math.Clamp(1.10 - k * 0.08, 0.55, 0.90);
                    foreach (var target in aliveEnemies.Take(k))
                    {
                        var dmg = ComputeMagDamage(actor, target, mult, rng);
                        target.Hp = Math.Max(0, target.Hp - dmg);
                    }

                    break;
                }

                ExecuteBasicAttack(actor, aliveEnemies[0], rng);
                break;
            }
            case "pet_mage":
            {
                if (actor.Mp >= 40)
                {
                    actor.Mp -= 40;
                    // The pet AoE always reaches up to three targets, at 0.82 with Xumi and 0.70
                    // without.
                    var mult = actor.HasXumi ? 0.82 : 0.70;
                    foreach (var target in aliveEnemies.Take(3))
                    {
                        var dmg = ComputeMagDamage(actor, target, mult, rng);
                        target.Hp = Math.Max(0, target.Hp - dmg);
                    }

                    break;
                }

                ExecuteBasicAttack(actor, aliveEnemies[0], rng);
                break;
            }
            default:
            {
                ExecuteBasicAttack(actor, aliveEnemies[0], rng);
                break;
            }
        }
    }

    /// <summary>
    /// This is the shared fallback single-target attack, with the same combo and crit rolls as the
    /// physical burst's normal branch.
    /// </summary>
    private static void ExecuteBasicAttack(SimUnit actor, SimUnit primary, Random rng)
    {
        var combo = actor.HasCombo && rng.NextDouble() < 0.55 ? 2 : 1;
        for (var i = 0; i < combo && primary.Hp > 0; i++)
        {
            var mult = (actor.HasCrit && rng.NextDouble() < 0.2 ? 2d : 1d) * (i == 1 ? 0.75 : 1d);
            var dmg = ComputePhysDamage(actor, primary, mult, rng);
            primary.Hp = Math.Max(0, primary.Hp - dmg);
        }
    }

    private static void ExecuteEnemyAction(SimUnit enemy, List<SimUnit> allies, Random rng)
    {
        // Enemies may target pets as well as main members.
        var aliveAllies = allies.Where(a => a.Hp > 0).ToList();
        if (aliveAllies.Count == 0)
        {
            return;
        }

        // An enemy casts magic when its magic damage exceeds 95% of its physical damage. Magic
        // hits 4 random living allies for a boss and 3 otherwise, at 0.65×.
        var isMagic = enemy.MagicDamage > enemy.Damage * 0.95;
        if (isMagic)
        {
            var k = enemy.Role == "boss" ? 4 : 3;
            foreach (var t in aliveAllies.OrderBy(_ => rng.Next()).Take(k))
            {
                var dmg = ComputeMagDamage(enemy, t, 0.65, rng);
                t.Hp = Math.Max(0, t.Hp - dmg);
            }
        }
        else
        {
            var target = aliveAllies[rng.Next(aliveAllies.Count)];
            // Physical attacks hit one random living ally at 1.15× for a boss and 0.95× otherwise.
            var mult = enemy.Role == "boss" ? 1.15 : 0.95;
            var dmg = ComputePhysDamage(enemy, target, mult, rng);
            target.Hp = Math.Max(0, target.Hp - dmg);
        }
    }

    private static int ComputePhysDamage(SimUnit atk, SimUnit def, double skillMult, Random rng)
    {
        // Defense removes 90% of its value from damage, but the base never drops below 22% of raw
        // damage. With damage 1000 against defense 600, the base is max(220, 460) = 460.
        var baseA = Math.Max(atk.Damage * 0.22, atk.Damage - def.Defense * 0.9);
        var cultDelta = atk.AttackCult - def.PhysDefCult;
        // Each cultivation point changes damage by 2%, with a floor of 0.4×, plus 5 flat. A +5 gap
        // turns 460 into 460 × 1.1 + 25 = 531 before the taken multiplier and jitter, and the
        // result has a floor of 20.
        var cultMult = Math.Max(0.4, 1 + cultDelta * 0.02);
        var cultFlat = cultDelta * 5;
        var jitter = 0.95 + rng.NextDouble() * 0.10;
        var raw = (baseA * skillMult * cultMult + cultFlat) * def.PhysTakenMult * jitter;
        return Math.Max(20, (int)Math.Round(raw));
    }

    private static int ComputeMagDamage(SimUnit atk, SimUnit def, double skillMult, Random rng)
    {
        // The magic base adds 2.5 per skill level plus 45 to magic damage before subtracting magic
        // defense, with a floor of 25% of magic damage. Skill 100, magic damage 800 and magic
        // defense 500 give 295 + 300 = 595; at 0.82× with no cultivation gap that is about 488,
        // and the result has a floor of 25.
        var baseA = atk.SkillLevel * 2.5 + 45;
        var raw = Math.Max(atk.MagicDamage * 0.25, baseA + atk.MagicDamage - def.MagicDefense);
        var cultDelta = atk.MagicCult - def.MagDefCult;
        var cultMult = Math.Max(0.4, 1 + cultDelta * 0.02);
        var cultFlat = cultDelta * 5;
        var jitter = 0.95 + rng.NextDouble() * 0.10;
        var v = (raw * skillMult * cultMult + cultFlat) * def.MagTakenMult * jitter;
        return Math.Max(25, (int)Math.Round(v));
    }

    private static (double TotalRounds, bool Victory, int PartyDeadCount, double HpPct, double MpPct) BuildSimReturn(
        List<SimUnit> allies, double totalRounds, bool won)
    {
        // Only main members count. An empty member list would make Average throw, so the party
        // needs at least one non-pet member.
        var player = allies.Where(a => !a.IsPet).ToList();
        var deadCount = player.Count(a => a.Hp <= 0);
        // Percentages are clamped to 0..100, and max values are floored at 1 so a zero maximum
        // cannot divide by zero.
        var hpPct = player.Average(a => Math.Clamp(a.Hp * 100.0 / Math.Max(1, a.MaxHp), 0, 100));
        var mpPct = player.Average(a => Math.Clamp(a.Mp * 100.0 / Math.Max(1, a.MaxMp), 0, 100));
        return (Math.Round(totalRounds, 2, MidpointRounding.AwayFromZero), won, deadCount, hpPct, mpPct);
    }

    /// <summary>
    /// Mutable per-battle unit state shared by every action method. HP is kept at 0 or above, and
    /// it is never raised past MaxHp by healing.
    /// </summary>
    private sealed class SimUnit
    {
        public bool IsPlayerSide;
        public bool IsPet;
        public string Role = string.Empty;
        public int Hp;
        public int MaxHp;
        public int Mp;
        public int MaxMp;
        public int Damage;
        public int Defense;
        public int MagicDamage;
        public int MagicDefense;
        public int Speed;
        public int AttackCult;
        public int MagicCult;
        public int PhysDefCult;
        public int MagDefCult;
        public int SkillLevel;
        /// <summary>
        /// RestRounds is the number of upcoming turns skipped after a burst attack.
        /// </summary>
        public int RestRounds;
        /// <summary>
        /// SealedRounds is the number of upcoming turns a sealed boss skips; a seal is applied only
        /// when it is zero.
        /// </summary>
        public int SealedRounds;
        public bool HasCrit;
        public bool HasCombo;
        public bool HasXumi;
        /// <summary>
        /// IsNeutralProtected units are excluded from turn order, targeting and the victory check.
        /// </summary>
        public bool IsNeutralProtected;
        /// <summary>
        /// The taken-damage multipliers scale final physical or magic damage received, and are 1
        /// unless the slot supplies a positive value.
        /// </summary>
        public double PhysTakenMult = 1d;
        public double MagTakenMult = 1d;
    }
}
