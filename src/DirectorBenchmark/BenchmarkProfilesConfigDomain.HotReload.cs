/*
 * Checks, previews, applies and rolls back the benchmark-profile bundle held by this domain. Each
 * entry point starts from a deep copy of the active bundle taken under _sync. CheckHealth gathers
 * every violation into one report instead of stopping at the first; this includes tier-by-level
 * stat gradients computed through ComputePartySnapshotCore. PreviewDiff and ApplyHotReloadAsync
 * share the parse, validate and compare pipeline (TryBuildCandidateBundle,
 * ValidateCandidateBundle, CompareBundles). Only the apply path assigns a new version, writes a
 * snapshot, records it in _history and replaces _activeBundle. RollbackAsync restores a version
 * from _history, or else from a saved snapshot, which it then caches in _history.
 */
using System.Linq;
using System.Text.Json;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.DirectorBenchmark;

/// <summary>
/// 指挥台标准练度试验田受控可变领域（舰桥 DATABASE ZONE §二·①）：
/// 五门派等级段输出裁判基准 = 统一运行时张量 (Level, EquipQualityMult, CultivationRatio, SpecialEffects,
/// PetSkillsByTier, HighTierPetModels, LowTierPetStars1⭐, FengShenDispatchOrder)，
/// 禁 C# 魔法数字；草稿经沙盒/校验/WhatIf 预览/热重载/即时回滚，支持阵容 L01/L02/L03 与多档位试验田。
/// </summary>
public sealed partial class BenchmarkProfilesConfigDomain : IVersionedConfigDomain
{
    /// <summary>
    /// Builds a report from the issues collected against a snapshot of the active bundle; an empty
    /// issue list means no rule was broken.
    /// </summary>
    public Lordemex.SharedLogic.Interoperability.HealthCheckReport CheckHealth()
    {
        BenchmarkProfilesBundle snap;
        // Cloning under the lock lets the long checks below run without holding _sync, unaffected
        // by a hot reload or rollback that swaps the bundle meanwhile.
        lock (_sync) snap = CloneBundle(_activeBundle);

        var issues = new List<HealthCheckIssue>();

        // Each level in DefaultSupportedLevels must appear; a missing level is reported with its
        // invariant-culture text as the issue key.
        foreach (var lvl in DefaultSupportedLevels)
        {
            if (!snap.SupportedLevels.Contains(lvl))
                issues.Add(new HealthCheckIssue(HealthDimension.EntryReachable, "BP_MISSING_LEVEL_BRACKET",
                    $"标准练度配置缺少必填等级段 {lvl} 级（要求覆盖 39/69/89/109/134/145/155/175 八大等级段）。", lvl.ToString(System.Globalization.CultureInfo.InvariantCulture), true));
        }

        if (snap.PartySlots.Count < 5)
        {
            issues.Add(new HealthCheckIssue(HealthDimension.EntryReachable, "BP_PARTY_SLOT_COUNT",
                $"标准五门派阵容槽位不足 5 名（当前仅 {snap.PartySlots.Count} 名）。", "party_slots", true));
        }

        // With no lineups configured, one fallback L01 lineup is built from PartySlots, so the
        // per-lineup rules below still run.
        var checkLineups = snap.Lineups.Count > 0 ? (IReadOnlyList<BenchmarkLineupSpec>)snap.Lineups : new[] { BuildFallbackL01FromSlots(snap.PartySlots) };

        // Required lineup keys are only checked when real lineups exist, so the fallback case
        // reports no missing lineups.
        if (snap.Lineups.Count > 0)
        {
            foreach (var reqLineup in AllLineupKeys)
            {
                if (!snap.Lineups.Any(l => string.Equals(l.LineupKey, reqLineup, StringComparison.OrdinalIgnoreCase)))
                    issues.Add(new HealthCheckIssue(HealthDimension.EntryReachable, "BP_MISSING_LINEUP",
                        $"缺少标准 PVE 流派配置 [{reqLineup}]。", reqLineup, true));
            }
        }

        foreach (var line in checkLineups)
        {
            // Schools are tracked per lineup, and HashSet.Add returns false on repeats. A school
            // used three times in one lineup yields two duplicate issues.
            var seenSchools = new HashSet<string>(StringComparer.Ordinal);
            foreach (var s in line.PartySlots)
            {
                if (!AllowedCompleteSects.Contains(s.School))
                    issues.Add(new HealthCheckIssue(HealthDimension.EncounterSkillsValid, "BP_FORBIDDEN_SECT",
                        $"流派 {line.LineupKey} 槽位 {s.SlotIndex} 使用非 17 门派 [{s.School}]。", line.LineupKey + ":" + s.School, true));
                if (!seenSchools.Add(s.School))
                    issues.Add(new HealthCheckIssue(HealthDimension.PoolBindingCompliant, "BP_DUPLICATE_SECT",
                        $"流派 {line.LineupKey} 门派重复 [{s.School}]（必须5门派互异）。", line.LineupKey + ":" + s.School, true));
                // PetModelByTier may be null and is then skipped; one slot gets at most one
                // banned-model issue even if several of its tier models match.
                if (string.Equals(s.PetModel, "扫地僧", StringComparison.Ordinal) ||
                    (s.PetModelByTier != null && s.PetModelByTier.Values.Any(v => string.Equals(v, "扫地僧", StringComparison.Ordinal) || v.StartsWith("恶魔泡泡", StringComparison.Ordinal) || string.Equals(v, "齐天大圣", StringComparison.Ordinal) || string.Equals(v, "蛟魔王", StringComparison.Ordinal))))
                    issues.Add(new HealthCheckIssue(HealthDimension.EncounterSkillsValid, "BP_BANNED_PET_MODEL",
                        $"流派 {line.LineupKey} 槽位 {s.SlotIndex} 禁用退场/未绑定造型（扫地僧/恶魔泡泡/齐天大圣/蛟魔王）。", $"{line.LineupKey}:{s.SlotIndex}", true));

                ValidateSkillList(s.CoreActiveSkills, $"{line.LineupKey}.slot.{s.SlotIndex}.{s.School}.core_active_skills", issues);
                ValidateSkillList(s.PassiveBonusSkills, $"{line.LineupKey}.slot.{s.SlotIndex}.{s.School}.passive_bonus_skills", issues);
                // Each tier's pet skill list is validated separately, and the issue path carries
                // the tier key so the failing tier can be located.
                foreach (var (tk, sl) in s.PetSkillsByTier)
                {
                    ValidateSkillList(sl, $"{line.LineupKey}.slot.{s.SlotIndex}.{s.PetName}.pet_skills[{tk}]", issues);
                }
            }
            foreach (var q in line.LowTierShenShouQueue)
            {
                // Every low-tier queue entry must be a member of LowTier1StarShenShouPool; each
                // outside model is reported on its own.
                if (!LowTier1StarShenShouPool.Contains(q.Model))
                    issues.Add(new HealthCheckIssue(HealthDimension.PoolBindingCompliant, "BP_LOW_TIER_SHENSHOU_POOL",
                        $"流派 {line.LineupKey} 低档1★队列包含池外神兽 [{q.Model}]（仅限9只指定低档神兽）。", line.LineupKey + ":" + q.Model, true));
            }
            foreach (var q in line.HighTierShenShouQueue)
            {
                // High-tier queue models are matched against the banned names, one of them by
                // prefix, so any model starting with that prefix is rejected.
                if (string.Equals(q.Model, "扫地僧", StringComparison.Ordinal) || q.Model.StartsWith("恶魔泡泡", StringComparison.Ordinal) || string.Equals(q.Model, "齐天大圣", StringComparison.Ordinal) || string.Equals(q.Model, "蛟魔王", StringComparison.Ordinal))
                    issues.Add(new HealthCheckIssue(HealthDimension.PoolBindingCompliant, "BP_HIGH_TIER_SHENSHOU_BANNED",
                        $"流派 {line.LineupKey} 高档神兽队列包含禁用造型 [{q.Model}]。", line.LineupKey + ":" + q.Model, true));
            }
        }

        foreach (var tk in AllTierKeys)
        {
            // A required tier key that FindTier cannot resolve is reported as missing.
            if (FindTier(snap, tk) is null)
                issues.Add(new HealthCheckIssue(HealthDimension.ItemFieldsComplete, "BP_MISSING_TIER",
                    "标准练度配置缺少必填档位 [" + tk + "]。", tk, true));
        }
        // Sorting tiers by Score and levels ascending fixes the order for the gradient checks;
        // tiers with equal Score keep their stored order, since OrderBy is stable.
        var sortedTiers = snap.Tiers.OrderBy(t => t.Score).ToList();
        var sortedLevels = snap.SupportedLevels.OrderBy(l => l).ToList();

        // --- 装备品质倍率严格递增 ---
        if (sortedTiers.Count >= 4)
        {
            for (var idx = 1; idx < sortedTiers.Count; idx++)
            {
                // Equal values count as a break. Multipliers 1.0, 1.2, 1.2 produce one issue, for
                // the last pair.
                if (sortedTiers[idx - 1].EquipQualityMult >= sortedTiers[idx].EquipQualityMult)
                    issues.Add(new HealthCheckIssue(HealthDimension.PoolBindingCompliant, "BP_EQUIP_MULT_NON_MONOTONIC",
                        $"档位装备品质倍率未严格递增：{sortedTiers[idx - 1].TierKey}={sortedTiers[idx - 1].EquipQualityMult:0.##} vs {sortedTiers[idx].TierKey}={sortedTiers[idx].EquipQualityMult:0.##}。", "tiers.equip_quality_mult", true));
            }

            // The pet catalog is fetched once and reused for every native-special lookup inside
            // the loops.
            var petIndex = EnsurePetCatalogLoaded(_customDataRoot);
            foreach (var line in checkLineups)
            {
                // Holds, per tier key, the snapshot from the previous (lower) level of this
                // lineup, feeding the cross-level comparison.
                var prevByTier = new Dictionary<string, BenchmarkPartySnapshot>(StringComparer.OrdinalIgnoreCase);
                foreach (var lvl in sortedLevels)
                {
                    BenchmarkPartySnapshot? prev = null;
                    foreach (var tier in sortedTiers)
                    {
                        // A snapshot is computed for every level and tier pair of every lineup, so
                        // the cost grows with lineups × levels × tiers.
                        var cur = ComputePartySnapshotCore(snap, lvl, tier.TierKey, line.LineupKey);
                        if (prev is not null)
                        {
                            // 严格递增（HP、Dmg、Def；默认阵容另须 MgDmg 递增）
                            var strict = prev.TotalPartyHp < cur.TotalPartyHp
                                      && prev.TotalPartyDamage < cur.TotalPartyDamage
                                      && prev.TotalPartyDefense < cur.TotalPartyDefense
                                      && (!string.Equals(line.LineupKey, DefaultLineupKey, StringComparison.OrdinalIgnoreCase) || prev.TotalPartyMagicDamage < cur.TotalPartyMagicDamage);
                            // All of HP, damage and defense must rise from the previous tier; the
                            // default lineup must also raise magic damage, while other lineups
                            // skip that term.
                            if (!strict)
                                issues.Add(new HealthCheckIssue(HealthDimension.ItemFieldsComplete, "BP_STAT_NON_MONOTONIC",
                                    $"{line.LineupKey}@{lvl} 级面板未满足 {prev.TierKey} < {cur.TierKey} 严格递增（HP={prev.TotalPartyHp}/{cur.TotalPartyHp}, Dmg={prev.TotalPartyDamage}/{cur.TotalPartyDamage}, Mag={prev.TotalPartyMagicDamage}/{cur.TotalPartyMagicDamage}, Def={prev.TotalPartyDefense}/{cur.TotalPartyDefense}）。", $"{line.LineupKey}:{lvl}:{cur.TierKey}", true));
                        }
                        if (prevByTier.TryGetValue(tier.TierKey, out var prevLv))
                        {
                            // The cross-level check compares only HP and damage. Lv69 HP 50000
                            // followed by Lv89 HP 50000 is flagged.
                            if (prevLv.TotalPartyHp >= cur.TotalPartyHp || prevLv.TotalPartyDamage >= cur.TotalPartyDamage)
                                issues.Add(new HealthCheckIssue(HealthDimension.ItemFieldsComplete, "BP_LEVEL_NON_MONOTONIC",
                                    $"{line.LineupKey}@{tier.TierKey} 跨等级面板未递增：Lv{prevLv.RequestedLevel} -> Lv{lvl}（HP={prevLv.TotalPartyHp}/{cur.TotalPartyHp}, Dmg={prevLv.TotalPartyDamage}/{cur.TotalPartyDamage}）。", $"{line.LineupKey}:{tier.TierKey}:{lvl}", true));
                        }
                        // Both trackers are updated after the checks, so the next tier and the
                        // next level compare against this snapshot.
                        prevByTier[tier.TierKey] = cur;
                        prev = cur;

                        // Members must be non-empty here, because Max and Min throw on an empty
                        // sequence.
                        var maxSpd = cur.Members.Max(m => m.Speed);
                        var minSpd = cur.Members.Min(m => m.Speed);
                        foreach (var p in cur.AllPets)
                        {
                            // A speed_shield pet must be strictly faster than the fastest member,
                            // and a turtle_wall pet strictly slower than the slowest. Because of
                            // the else-if, a pet can only fail one of the two.
                            if (p.TacticalArchetype == "speed_shield" && p.Speed <= maxSpd)
                                issues.Add(new HealthCheckIssue(HealthDimension.ItemFieldsComplete, "BP_SPEED_SHIELD_TOO_SLOW",
                                    $"{line.LineupKey}@{lvl}@{tier.TierKey} 卡速宠 {p.Name}({p.Speed}) 未快于人物最高速({maxSpd})。", $"{line.LineupKey}:{lvl}:{tier.TierKey}", true));
                            else if (p.TacticalArchetype == "turtle_wall" && p.Speed >= minSpd)
                                issues.Add(new HealthCheckIssue(HealthDimension.ItemFieldsComplete, "BP_TURTLE_WALL_TOO_FAST",
                                    $"{line.LineupKey}@{lvl}@{tier.TierKey} 龟速宠 {p.Name}({p.Speed}) 未慢于人物最低速({minSpd})。", $"{line.LineupKey}:{lvl}:{tier.TierKey}", true));

                            // Only star-rated pets (StarLevel above zero) go through the pool,
                            // native-special and cross-pet checks.
                            if (p.StarLevel > 0)
                            {
                                // Below a Score of 85, a star pet must be exactly 1★ and in the
                                // low-tier pool. A 2★ pet in a tier scored 80 is flagged even if
                                // its model is in the pool.
                                if (tier.Score < 85 && (p.StarLevel != 1 || !LowTier1StarShenShouPool.Contains(p.Model)))
                                    issues.Add(new HealthCheckIssue(HealthDimension.PoolBindingCompliant, "BP_LOW_TIER_STAR_VIOLATION",
                                        $"{line.LineupKey}@{lvl}@{tier.TierKey} 85分以下神兽 {p.Model} 星级({p.StarLevel})或池子违规。", $"{line.LineupKey}:{lvl}:{tier.TierKey}", true));

                                // Every native special for this model and form must be present in
                                // the pet's skills, compared ordinally.
                                var nativeSpecials = GetNativeShenShouSpecialSkills(petIndex, p.Model, p.Form);
                                foreach (var sp in nativeSpecials)
                                {
                                    if (!p.Skills.Contains(sp, StringComparer.Ordinal))
                                        issues.Add(new HealthCheckIssue(HealthDimension.EncounterSkillsValid, "BP_SHENSHOU_MISSING_NATIVE",
                                            $"{line.LineupKey}@{lvl}@{tier.TierKey} 神兽 {p.Model}({p.Form}) 丢失原生专属技 [{sp}]。", $"{line.LineupKey}:{lvl}:{tier.TierKey}:{p.Model}", true));
                                }
                                if (p.StarLevel == 1)
                                {
                                    foreach (var skill in p.Skills)
                                    {
                                        // A 1★ pet may carry a catalog special or exclusive skill
                                        // only if that skill is one of its own native specials;
                                        // any other is flagged per skill.
                                        if ((petIndex.SpecialSkills.Contains(skill) || petIndex.ExclusiveSkills.Contains(skill)) && !nativeSpecials.Contains(skill, StringComparer.Ordinal))
                                            issues.Add(new HealthCheckIssue(HealthDimension.PoolBindingCompliant, "BP_1STAR_CROSS_PET_SPECIAL",
                                                $"{line.LineupKey}@{lvl}@{tier.TierKey} 1★神兽 {p.Model} 严禁合入跨宠特殊技 [{skill}]。", $"{line.LineupKey}:{lvl}:{tier.TierKey}:{p.Model}", true));
                                    }
                                }
                            }

                            // The banned-skill scan covers every pet in the snapshot, star-rated
                            // or not.
                            foreach (var w in p.Skills)
                            {
                                if (IsBannedBenchmarkSkillOrEffect(w))
                                    issues.Add(new HealthCheckIssue(HealthDimension.EncounterSkillsValid, "BP_BANNED_SNAPSHOT_PET_SKILL",
                                        $"{line.LineupKey}@{lvl}@{tier.TierKey} 召唤兽 {p.Model} 含禁用技能 [{w}]。", $"{line.LineupKey}:{lvl}:{tier.TierKey}:{p.Model}", true));
                            }
                        }
                    }
                }
            }
        }

        // These per-tier checks run whatever the tier count, unlike the gradient block above.
        foreach (var tierCh in snap.Tiers)
        {
            // The range is inclusive, so 0 and 1 are both accepted.
            if (tierCh.CultivationRatio is < 0.0 or > 1.0)
                issues.Add(new HealthCheckIssue(HealthDimension.LockoutConfigured, "BP_CULT_RATIO_RANGE",
                    $"档位 {tierCh.TierKey} 修炼比例 {tierCh.CultivationRatio:0.##} 超出 [0, 1] 合法范围。", tierCh.TierKey, true));

            foreach (var ee in tierCh.SpecialEffects)
            {
                if (IsBannedBenchmarkSkillOrEffect(ee))
                    issues.Add(new HealthCheckIssue(HealthDimension.EncounterSkillsValid, "BP_BANNED_SHENYOU_EFFECT",
                        $"档位 {tierCh.TierKey} 装备特效禁止包含免死/缺失表现条目 [{ee}]（SPEC-GP-001 v2.4）。", tierCh.TierKey + ":" + ee, true));
            }

            foreach (var line in checkLineups)
            {
                foreach (var slot in line.PartySlots)
                {
                    // A slot with no entry, or an empty one, for this tier is reported once, and
                    // the continue skips its banned-skill scan for that tier.
                    if (!slot.PetSkillsByTier.TryGetValue(tierCh.TierKey, out var perTierSkills) || perTierSkills.Count == 0)
                    {
                        issues.Add(new HealthCheckIssue(HealthDimension.LockoutConfigured, "BP_MISSING_PET_SKILLS",
                            $"{line.LineupKey} 槽位 {slot.SlotIndex}({slot.School}) 缺少档位 {tierCh.TierKey} 的宠物技能配置。", $"{line.LineupKey}:{slot.School}:{tierCh.TierKey}", true));
                        continue;
                    }
                    foreach (var pk in perTierSkills)
                    {
                        if (IsBannedBenchmarkSkillOrEffect(pk))
                            issues.Add(new HealthCheckIssue(HealthDimension.EncounterSkillsValid, "BP_BANNED_PET_SKILL",
                                $"{line.LineupKey} 槽位 {slot.SlotIndex}({slot.School}) 档位 {tierCh.TierKey} 禁用召唤兽技能 [{pk}]（严禁神佑免死或超级必杀缺失特效）。", $"{line.LineupKey}:{slot.School}:{tierCh.TierKey}:{pk}", true));
                    }
                }
            }
        }

        // A whitespace-only version counts as empty.
        if (string.IsNullOrWhiteSpace(snap.Version))
            issues.Add(new HealthCheckIssue(HealthDimension.LedgerConnected, "BP_MISSING_VERSION",
                "标准练度领域当前版本号为空。", DomainKeyConst, true));

        return new HealthCheckReport(DomainKeyConst, snap.Version, issues);
    }

    /// <summary>
    /// Reports what a draft would change without touching the active bundle, and reports the
    /// current version only, since no new version is derived here.
    /// </summary>
    public Lordemex.SharedLogic.Interoperability.ConfigDiffPreview PreviewDiff(string draftJson)
    {
        BenchmarkProfilesBundle snap;
        lock (_sync) snap = CloneBundle(_activeBundle);

        // On a parse or parameter failure the preview carries an empty diff list and the parse
        // errors.
        if (!TryBuildCandidateBundle(snap, draftJson, out var candidate, out var errors))
        {
            return new ConfigDiffPreview(DomainKeyConst, snap.Version, false,
                "草稿解析或参数校验失败：" + string.Join("；", errors), Array.Empty<string>(), errors);
        }

        var diffs = new List<string>();
        var detail = new List<string>();
        // Diffs are computed before validation, so a candidate that fails validation still returns
        // its diff list alongside the errors.
        CompareBundles(snap, candidate, diffs, detail);

        var candErrors = ValidateCandidateBundle(candidate);
        if (candErrors.Count > 0)
        {
            return new ConfigDiffPreview(DomainKeyConst, snap.Version, false,
                "三档梯度或合法性校验未通过：" + string.Join("；", candErrors), diffs, candErrors);
        }

        // The summary gives the diff count but lists the detail entries.
        var summary = diffs.Count == 0
            ? "未检测到任何标准练度配置变更。"
            : $"将调整 {diffs.Count} 项练度参数：{string.Join("；", detail)}";

        return new ConfigDiffPreview(DomainKeyConst, snap.Version, true, summary, diffs, null);
    }

    /// <summary>
    /// Parsing, validation, persistence and the swap all happen under _sync, so concurrent reloads
    /// run one at a time and each derives its version from the bundle active at that moment. The
    /// result is always completed synchronously.
    /// </summary>
    public ValueTask<Lordemex.SharedLogic.Interoperability.ConfigHotReloadResult> ApplyHotReloadAsync(
        string draftJson, string? operatorName, CancellationToken ct = default)
    {
        // Cancellation is checked only once, before the lock is taken.
        ct.ThrowIfCancellationRequested();
        // A blank operator name falls back to "director_pm"; any other name is trimmed.
        var op = string.IsNullOrWhiteSpace(operatorName) ? "director_pm" : operatorName.Trim();
        lock (_sync)
        {
            var snap = CloneBundle(_activeBundle);
            // On failure, both the old and new version fields carry the unchanged current version.
            if (!TryBuildCandidateBundle(snap, draftJson, out var candidate, out var errors))
                return ValueTask.FromResult(new ConfigHotReloadResult(false, DomainKeyConst, snap.Version, snap.Version, op, DateTimeOffset.UtcNow, string.Join("；", errors)));

            var candErrors = ValidateCandidateBundle(candidate);
            if (candErrors.Count > 0)
                return ValueTask.FromResult(new ConfigHotReloadResult(false, DomainKeyConst, snap.Version, snap.Version, op, DateTimeOffset.UtcNow, string.Join("；", candErrors)));

            var newVersion = BuildNextVersion(snap.Version);
            // The candidate is copied with the derived version, so the version carried in the
            // draft is not used.
            var merged = candidate with { Version = newVersion };
            var now = DateTimeOffset.UtcNow;

            var diffList = new List<string>();
            var diffDetail = new List<string>();
            CompareBundles(snap, merged, diffList, diffDetail);
            // When CompareBundles reports no detail, a fixed text is recorded as the change
            // description.
            var changeDetail = diffDetail.Count == 0
                ? "热重载版本刷新"
                : string.Join("；", diffDetail);

            // Any exception while serializing or saving is swallowed, so the reload still takes
            // effect. In that case this version can be restored only from _history within this
            // process.
            try
            {
                var json = JsonSerializer.Serialize(merged, JsonWriteOptions);
                Lordemex.SharedLogic.ConfigRelease.DataPathResolver.SaveSnapshot(DomainKeyConst, newVersion, json, op, changeDetail, _customDataRoot);
            }
            catch { }

            // History keeps its own clone, so later changes to the active bundle cannot alter the
            // stored version.
            _history[newVersion] = CloneBundle(merged);
            _activeBundle = merged;

            // The returned timestamp is the one taken before the snapshot was written.
            return ValueTask.FromResult(new ConfigHotReloadResult(true, DomainKeyConst, snap.Version, newVersion, op, now, null));
        }
    }

    /// <summary>
    /// Looks up the target version in memory first, then in a saved snapshot, and reports failure
    /// if neither yields a bundle.
    /// </summary>
    public ValueTask<Lordemex.SharedLogic.Interoperability.ConfigHotReloadResult> RollbackAsync(
        string targetVersion, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        // A blank target is rejected before the lock is taken, and both version fields report
        // CurrentVersion.
        if (string.IsNullOrWhiteSpace(targetVersion))
        {
            return ValueTask.FromResult(new ConfigHotReloadResult(false, DomainKeyConst, CurrentVersion, CurrentVersion, "rollback", DateTimeOffset.UtcNow, "目标版本号(targetVersion)不能为空。"));
        }

        // The trimmed key is used for both the history lookup and the file lookup.
        var key = targetVersion.Trim();
        lock (_sync)
        {
            var cur = _activeBundle.Version;
            if (_history.TryGetValue(key, out var h))
            {
                // The active bundle gets a clone, so the history entry stays independent of later
                // changes.
                _activeBundle = CloneBundle(h);
                return ValueTask.FromResult(new ConfigHotReloadResult(true, DomainKeyConst, cur, _activeBundle.Version, "rollback", DateTimeOffset.UtcNow, null));
            }

            if (Lordemex.SharedLogic.ConfigRelease.DataPathResolver.TryLoadSnapshot(DomainKeyConst, key, out var fileJson, _customDataRoot))
            {
                var b = JsonSerializer.Deserialize<BenchmarkProfilesBundle>(fileJson, JsonReadOptions);
                // A loaded bundle is accepted only if it is non-null and has at least one tier,
                // and its version is replaced by the requested key.
                if (b is not null && b.Tiers.Count > 0)
                {
                    b = b with { Version = key };
                    // Caching the loaded bundle means a later rollback to the same key is served
                    // from memory.
                    _history[key] = CloneBundle(b);
                    _activeBundle = b;
                    return ValueTask.FromResult(new ConfigHotReloadResult(true, DomainKeyConst, cur, key, "rollback", DateTimeOffset.UtcNow, null));
                }
            }

            // Reached when the key is in neither history nor a usable snapshot; the active bundle
            // stays as it was.
            return ValueTask.FromResult(new ConfigHotReloadResult(false, DomainKeyConst, cur, cur, "rollback", DateTimeOffset.UtcNow, "未找到版本号 [" + key + "] 的标准练度历史快照。"));
        }
    }
}
