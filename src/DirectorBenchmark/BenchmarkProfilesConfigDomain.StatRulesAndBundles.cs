/*
 * Turns benchmark tier settings into concrete numbers and manages edits to the benchmark profiles
 * bundle. Small static resolvers derive cultivation levels, gem caps, green stat multipliers,
 * level brackets and race base stats from a tier spec, and fall back to built-in per-tier values
 * when a field is unset. A draft becomes a candidate bundle in one of two ways: as a whole
 * replacement, or as named knob values patched onto a copy of the current bundle. The candidate
 * can then be range-checked, checked for strictly rising tier output, and diffed against the old
 * bundle into changed keys and readable summaries. The same knob key strings appear in the draft
 * parser, the validator and the diff, and the validator looks up bounds from GetKnobs by those
 * keys, so all four must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Battle.EncounterV2;
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.DirectorBenchmark
{
    #region BenchmarkProfilesBundle domain (格物档案 benchmark_profiles)

    public sealed partial class BenchmarkProfilesConfigDomain : IVersionedConfigDomain
    {
        // ===== 3. 计算逻辑实现代码（纯数值推演，不触碰业务行为）=====
        private static int ComputeCultivationLevel(int cultCap, BenchmarkTierSpec tier)
        {
            // With a non-negative cap offset, the level is the cap minus the offset, but never
            // below 78% of the cap (rounded half away from zero) and never above the cap. For
            // cultCap 25 the floor is round(19.5) = 20, so offset 3 gives 22 and offset 10 is
            // lifted to 20. A null or negative offset falls through to the ratio rule below.
            if (tier.CultivationOffsetFromCap is int offset && offset >= 0)
            {
                double relativeCapacity = cultCap * 0.78;
                int lowerBound = (int)Math.Round(relativeCapacity, MidpointRounding.AwayFromZero);
                int dynamicLevel = cultCap - offset;
                return Math.Clamp(dynamicLevel, Math.Min(cultCap, lowerBound), cultCap);
            }
            // Ratio path: cultCap 25 with ratio 0.6 gives round(15.0) = 15, and ratios above 1 are
            // capped at 25. A negative cultCap here makes Math.Clamp throw, since its lower bound
            // 0 would exceed its upper bound.
            return Math.Clamp((int)Math.Round(cultCap * tier.CultivationRatio, MidpointRounding.AwayFromZero), 0, cultCap);
        }

        /// <summary>
        /// Both role checks are case-insensitive exact comparisons against two accepted spellings
        /// each; a null role returns false.
        /// </summary>
        private static bool IsMageRole(string role) => string.Equals(role, "mage_aoe", StringComparison.OrdinalIgnoreCase) || string.Equals(role, "magic_aoe", StringComparison.OrdinalIgnoreCase);
        private static bool IsMagePetRole(string petRole) => string.Equals(petRole, "mage", StringComparison.OrdinalIgnoreCase) || string.Equals(petRole, "magic", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// An empty SpecialEffects list means the tier enables every effect, so this returns true
        /// for any name; otherwise the name must appear in the list, ignoring case.
        /// </summary>
        private static bool HasLayer21Effect(BenchmarkTierSpec tier, string effectName) => tier.SpecialEffects.Count == 0 || tier.SpecialEffects.Contains(effectName, StringComparer.OrdinalIgnoreCase);

        private static bool IsBannedBenchmarkSkillOrEffect(string name)
        {
            // Matching is by substring after trimming, so any name that contains a banned entry
            // anywhere, in any letter case, counts as banned; null or blank names never do.
            if (string.IsNullOrWhiteSpace(name)) return false;
            var trim = name.Trim();
            foreach (var banned in BannedBenchmarkPetSkills)
            {
                if (trim.Contains(banned, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        private static int ResolveGemCapBonus(BenchmarkTierSpec tier)
        {
            // An explicit bonus wins and is floored at 0. Without one, the bonus is 1 for tiers
            // flagged HasJingZhiEffect or keyed 95_endgame (ignoring case), and 0 otherwise.
            if (tier.GemCapBonus.HasValue) return Math.Max(0, tier.GemCapBonus.Value);
            return (tier.HasJingZhiEffect || string.Equals(tier.TierKey, "95_endgame", StringComparison.OrdinalIgnoreCase)) ? 1 : 0;
        }

        private static double ResolveGreenPrimaryMult(BenchmarkTierSpec tier)
        {
            // An explicit multiplier wins, floored at 0; otherwise the built-in table below
            // applies. The switch compares tier keys exactly, including case, unlike FindTier, so
            // a key like "95_Endgame" gets 0 here.
            if (tier.GreenPrimaryMult.HasValue) return Math.Max(0d, tier.GreenPrimaryMult.Value);
            return tier.TierKey switch
            {
                "95_endgame" => 2.00d,
                "80_graduated" => 1.00d,
                "70_advanced" => 0.45d,
                _ => 0d
            };
        }

        private static double ResolveGreenSecondaryMult(BenchmarkTierSpec tier)
        {
            // Same scheme as the primary multiplier, with smaller built-in values per tier and 0
            // for any other key.
            if (tier.GreenSecondaryMult.HasValue) return Math.Max(0d, tier.GreenSecondaryMult.Value);
            return tier.TierKey switch
            {
                "95_endgame" => 1.48d,
                "80_graduated" => 0.74d,
                "70_advanced" => 0.20d,
                _ => 0d
            };
        }

        private static int ResolveBracketLevel(BenchmarkProfilesBundle bundle, int level)
        {
            // Picks the smallest supported level that is at least the given level, or the highest
            // one if the level is past every bracket. With levels {50, 69, 89}, 60 resolves to 69
            // and 95 to 89. OrderBy sorts a new list, so SupportedLevels keeps its order, and
            // duplicates are harmless.
            var ascending = bundle.SupportedLevels.OrderBy(x => x).ToList();
            // With no supported levels, the input level is returned as is.
            if (ascending.Count == 0) return level;
            foreach (var bracket in ascending)
            {
                if (level <= bracket) return bracket;
            }
            return ascending[^1];
        }

        private static int ResolveGemCapLocked(BenchmarkProfilesBundle bundle, int level)
        {
            // Lookup order is the exact level key, then the resolved bracket's key, then a
            // formula. Keys are invariant-culture strings such as "69", and a stored cap of 0 or
            // less counts as missing.
            string key = level.ToString(CultureInfo.InvariantCulture);
            if (bundle.GemCapByBracket.TryGetValue(key, out int cap) && cap > 0) return cap;
            int resolved = ResolveBracketLevel(bundle, level);
            string resolvedKey = resolved.ToString(CultureInfo.InvariantCulture);
            if (bundle.GemCapByBracket.TryGetValue(resolvedKey, out int resolvedCap) && resolvedCap > 0) return resolvedCap;
            // The fallback is one cap step per ten levels, rounded up and held to 3..16. Level 45
            // gives 54 / 10 = 5, level 15 gives 2 and is raised to 3, and level 175 gives 18 and
            // is cut to 16.
            return Math.Clamp((level + 9) / 10, 3, 16);
        }

        private static (int Str, int Spd, int End, int Dex, int Explore) GetRaceBaseStats(string race)
        {
            // Each tuple is (Str, Spd, End, Dex, Explore). Race strings must match exactly, and
            // any other value, including null, gets 10 in every stat.
            return race switch
            {
                "魔" => (12, 11, 11, 8, 8),
                "仙" => (12, 5, 11, 12, 10),
                _ => (10, 10, 10, 10, 10),
            };
        }

        /// <summary>
        /// The 1e-9 nudge stops floating-point noise from bumping a whole number up: 3.0000000001
        /// becomes 3 rather than 4, while 3.5 still becomes 4.
        /// </summary>
        private static int CeilToInt(double v) => (int)Math.Ceiling(v - 1e-09);

        #endregion

        #region 4. 方案 B：格物旋钮正面集成重构实现

        /// <summary>
        /// Matches TierKey ignoring case and returns the first matching tier, or null when none
        /// matches.
        /// </summary>
        private static BenchmarkTierSpec FindTier(BenchmarkProfilesBundle bundle, string tierKey) =>
            bundle.Tiers.FirstOrDefault(t => string.Equals(t.TierKey, tierKey, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Works in one of two modes. A root with a "tiers" array is taken as a complete
        /// replacement bundle. Any other object is read as knob values, taken from a nested "knobs"
        /// object if present or else from the root itself, and applied to copies of the current
        /// tiers. The errors list collects every problem found, and the return value is true only
        /// when it is empty.
        /// </summary>
        private static bool TryBuildCandidateBundle(BenchmarkProfilesBundle current, string draftJson, out BenchmarkProfilesBundle candidate, out List<string> errors)
        {
            errors = new List<string>();
            // Early failures (blank draft, non-object root, unusable full bundle) hand back the
            // current bundle unchanged as the candidate.
            candidate = current;
            if (string.IsNullOrWhiteSpace(draftJson))
            {
                errors.Add("草稿 JSON 不能为空。");
                return false;
            }

            try
            {
                using var doc = JsonDocument.Parse(draftJson);
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    errors.Add("草稿根节点必须为 JSON 对象。");
                    return false;
                }

                if (doc.RootElement.TryGetProperty("tiers", out var tiersProp) && tiersProp.ValueKind == JsonValueKind.Array)
                {
                    // Full-bundle mode deserializes the whole draft and accepts it only if it has
                    // at least one tier and one party slot; knob bounds and tier ordering are not
                    // checked here.
                    var fullBundle = JsonSerializer.Deserialize<BenchmarkProfilesBundle>(draftJson, JsonReadOptions);
                    if (fullBundle == null || fullBundle.Tiers.Count == 0 || fullBundle.PartySlots.Count == 0)
                    {
                        errors.Add("完整包 JSON 缺少有效的 tiers 或 party_slots。");
                        return false;
                    }
                    candidate = fullBundle;
                    return true;
                }

                // A draft such as {"knobs": {"tier_50_gem_ratio": 0.3}} and the bare
                // {"tier_50_gem_ratio": 0.3} are treated the same.
                JsonElement knobsRoot = doc.RootElement.TryGetProperty("knobs", out var knobsProp) && knobsProp.ValueKind == JsonValueKind.Object
                    ? knobsProp
                    : doc.RootElement;

                // The clone plus the per-tier copies mean UpdateTier's replacements land only in
                // workingTiers, leaving the current bundle's objects as they were.
                var working = CloneBundle(current);
                var workingTiers = working.Tiers.Select(t => t with { }).ToList();

                // Properties are applied in document order, so a repeated knob name ends with its
                // last value, and unrecognized names are ignored without an error. A value of the
                // wrong type adds an error and writes 0 into the tier, which keeps the method
                // returning false.
                foreach (var prop in knobsRoot.EnumerateObject())
                {
                    switch (prop.Name)
                    {
                        case "tier_50_equip_quality_mult": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "50_starter", t => t with { EquipQualityMult = v }); break; }
                        case "tier_50_gem_ratio": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "50_starter", t => t with { GemRatio = v }); break; }
                        case "tier_50_cultivation_ratio": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "50_starter", t => t with { CultivationRatio = v }); break; }
                        case "tier_50_skill_level_delta": { var v = ReadInt(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "50_starter", t => t with { SkillLevelDelta = v }); break; }
                        case "tier_50_pet_equip_mult": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "50_starter", t => t with { PetEquipMult = v }); break; }
                        case "tier_70_equip_quality_mult": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "70_advanced", t => t with { EquipQualityMult = v }); break; }
                        case "tier_70_gem_offset_from_cap": { var v = ReadInt(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "70_advanced", t => t with { GemOffsetFromCap = v }); break; }
                        case "tier_70_cultivation_ratio": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "70_advanced", t => t with { CultivationRatio = v }); break; }
                        case "tier_70_skill_level_delta": { var v = ReadInt(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "70_advanced", t => t with { SkillLevelDelta = v }); break; }
                        case "tier_70_pet_equip_mult": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "70_advanced", t => t with { PetEquipMult = v }); break; }
                        case "tier_80_equip_quality_mult": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "80_graduated", t => t with { EquipQualityMult = v }); break; }
                        case "tier_80_gem_offset_from_cap": { var v = ReadInt(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "80_graduated", t => t with { GemOffsetFromCap = v }); break; }
                        case "tier_80_cultivation_ratio": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "80_graduated", t => t with { CultivationRatio = v }); break; }
                        case "tier_80_skill_level_delta": { var v = ReadInt(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "80_graduated", t => t with { SkillLevelDelta = v }); break; }
                        case "tier_80_pet_equip_mult": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "80_graduated", t => t with { PetEquipMult = v }); break; }
                        case "tier_95_equip_quality_mult": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "95_endgame", t => t with { EquipQualityMult = v }); break; }
                        // This knob is locked. Its value is only compared, within 1e-6, with the
                        // current endgame tier's ratio (1.0 if that tier is absent) and is never
                        // written, so any different value just adds an error.
                        case "tier_95_cultivation_ratio": 
                            double val95 = ReadDouble(prop.Value, errors, prop.Name);
                            if (Math.Abs(val95 - (FindTier(current, "95_endgame")?.CultivationRatio ?? 1.0)) > 1e-6)
                                errors.Add("旋钮 [tier_95_cultivation_ratio] 已锁定铁律：极限大成档必须保持满修。");
                            break;
                        case "tier_95_skill_level_delta": { var v = ReadInt(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "95_endgame", t => t with { SkillLevelDelta = v }); break; }
                        case "tier_95_pet_equip_mult": { var v = ReadDouble(prop.Value, errors, prop.Name); UpdateTier(workingTiers, "95_endgame", t => t with { PetEquipMult = v }); break; }
                    }
                }

                // In knob mode the patched bundle is returned as the candidate even when errors
                // were recorded.
                candidate = working with { Tiers = workingTiers };
                return errors.Count == 0;
            }
            catch (JsonException ex)
            {
                // Only JSON errors from parsing or deserializing are turned into messages; other
                // exceptions reach the caller.
                errors.Add("JSON 语法无效：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns an empty list when the candidate passes. It requires all four standard tiers,
        /// checks each knob-backed field against the bounds from GetKnobs, then requires equipment
        /// multipliers and computed party totals to rise strictly from tier to tier in Score order.
        /// The ordering stages stop at their first failure, so the list need not hold every
        /// problem.
        /// </summary>
        private List<string> ValidateCandidateBundle(BenchmarkProfilesBundle candidate)
        {
            var errors = new List<string>();
            // ToDictionary throws if GetKnobs yields the same key twice.
            var knobs = GetKnobs().ToDictionary(k => k.Key, k => k, StringComparer.Ordinal);

            var starter = FindTier(candidate, "50_starter");
            var advanced = FindTier(candidate, "70_advanced");
            var graduated = FindTier(candidate, "80_graduated");
            var endgame = FindTier(candidate, "95_endgame");
            // Missing standard tiers end validation at once, since the later checks read their
            // fields directly.
            if (starter is null || advanced is null || graduated is null || endgame is null)
            {
                errors.Add("必须保留 50_starter / 70_advanced / 80_graduated / 95_endgame 四个标准档位。");
                return errors;
            }

            // 旋钮边界完整性校验
            CheckKnobBounds(knobs, "tier_50_equip_quality_mult", starter.EquipQualityMult, errors);
            CheckKnobBounds(knobs, "tier_50_gem_ratio", starter.GemRatio, errors);
            CheckKnobBounds(knobs, "tier_50_cultivation_ratio", starter.CultivationRatio, errors);
            // Integer fields such as skill level deltas are widened to double for the same bound
            // check, and knobs absent from GetKnobs are skipped silently.
            CheckKnobBounds(knobs, "tier_50_skill_level_delta", starter.SkillLevelDelta, errors);
            CheckKnobBounds(knobs, "tier_50_pet_equip_mult", starter.PetEquipMult, errors);

            CheckKnobBounds(knobs, "tier_70_equip_quality_mult", advanced.EquipQualityMult, errors);
            CheckKnobBounds(knobs, "tier_70_gem_offset_from_cap", advanced.GemOffsetFromCap, errors);
            CheckKnobBounds(knobs, "tier_70_cultivation_ratio", advanced.CultivationRatio, errors);
            CheckKnobBounds(knobs, "tier_70_skill_level_delta", advanced.SkillLevelDelta, errors);
            CheckKnobBounds(knobs, "tier_70_pet_equip_mult", advanced.PetEquipMult, errors);

            CheckKnobBounds(knobs, "tier_80_equip_quality_mult", graduated.EquipQualityMult, errors);
            CheckKnobBounds(knobs, "tier_80_gem_offset_from_cap", graduated.GemOffsetFromCap, errors);
            CheckKnobBounds(knobs, "tier_80_cultivation_ratio", graduated.CultivationRatio, errors);
            CheckKnobBounds(knobs, "tier_80_skill_level_delta", graduated.SkillLevelDelta, errors);
            CheckKnobBounds(knobs, "tier_80_pet_equip_mult", graduated.PetEquipMult, errors);

            CheckKnobBounds(knobs, "tier_95_equip_quality_mult", endgame.EquipQualityMult, errors);
            CheckKnobBounds(knobs, "tier_95_skill_level_delta", endgame.SkillLevelDelta, errors);
            CheckKnobBounds(knobs, "tier_95_pet_equip_mult", endgame.PetEquipMult, errors);

            // 单调性与严格递增验证
            var ordered = candidate.Tiers.OrderBy(t => t.Score).ToList();
            // Tiers with equal Score keep their list order, and every tier in the bundle takes
            // part, not only the four standard ones. Equal multipliers such as 1.2 then 1.2 fail,
            // because the check is strictly less-than.
            for (int i = 1; i < ordered.Count; i++)
            {
                if (!(ordered[i - 1].EquipQualityMult < ordered[i].EquipQualityMult))
                {
                    errors.Add($"装备倍率未严格递增（{ordered[i - 1].TierKey}={ordered[i - 1].EquipQualityMult:0.##} vs {ordered[i].TierKey}={ordered[i].EquipQualityMult:0.##}）。");
                    break;
                }
            }

            // For each supported level, one party snapshot is computed per tier, so the cost grows
            // with levels times tiers. Each step must raise all four totals: damage, HP, magic
            // damage and defense. A tie or drop in any one stops validation with a single message
            // naming the level and the two tier keys.
            foreach (var level in candidate.SupportedLevels)
            {
                BenchmarkPartySnapshot priorSnap = null;
                foreach (var tier in ordered)
                {
                    var currentSnap = ComputePartySnapshotCore(candidate, level, tier.TierKey, null);
                    if (priorSnap != null)
                    {
                        if (!(priorSnap.TotalPartyDamage < currentSnap.TotalPartyDamage && priorSnap.TotalPartyHp < currentSnap.TotalPartyHp && priorSnap.TotalPartyMagicDamage < currentSnap.TotalPartyMagicDamage && priorSnap.TotalPartyDefense < currentSnap.TotalPartyDefense))
                        {
                            errors.Add($"{level} 级试算档位面板破坏了 {priorSnap.TierKey} < {currentSnap.TierKey} 严格递增关系。");
                            return errors;
                        }
                    }
                    priorSnap = currentSnap;
                }
            }

            return errors;
        }

        /// <summary>
        /// Bounds get a 1e-6 tolerance, so 2.0000000005 against a maximum of 2 passes. A knob with
        /// no Min or no Max is unbounded on that side, and a key missing from the descriptors is
        /// not checked.
        /// </summary>
        private static void CheckKnobBounds(IReadOnlyDictionary<string, KnobDescriptor> knobs, string key, double value, List<string> errors)
        {
            if (!knobs.TryGetValue(key, out var desc)) return;
            if (desc.Min is double min && value < min - 1e-6) errors.Add($"旋钮 [{desc.LabelZh}]({key}) 设定值 {value} 低于下限 {min}。");
            if (desc.Max is double max && value > max + 1e-6) errors.Add($"旋钮 [{desc.LabelZh}]({key}) 设定值 {value} 高于上限 {max}。");
        }

        /// <summary>
        /// Appends one key and one "label old -&gt; new" summary for each changed knob field, in a
        /// fixed order. A tier missing from either bundle is skipped, and the locked
        /// tier_95_cultivation_ratio is never compared.
        /// </summary>
        private static void CompareBundles(BenchmarkProfilesBundle oldB, BenchmarkProfilesBundle newB, List<string> changedKeys, List<string> summaryParts)
        {
            var t50o = FindTier(oldB, "50_starter"); var t50n = FindTier(newB, "50_starter");
            var t70o = FindTier(oldB, "70_advanced"); var t70n = FindTier(newB, "70_advanced");
            var t80o = FindTier(oldB, "80_graduated"); var t80n = FindTier(newB, "80_graduated");
            var t95o = FindTier(oldB, "95_endgame"); var t95n = FindTier(newB, "95_endgame");

            if (t50o != null && t50n != null)
            {
                CompareDouble("tier_50_equip_quality_mult", "50分装备倍率", t50o.EquipQualityMult, t50n.EquipQualityMult, changedKeys, summaryParts);
                CompareDouble("tier_50_gem_ratio", "50分宝石比例", t50o.GemRatio, t50n.GemRatio, changedKeys, summaryParts);
                CompareDouble("tier_50_cultivation_ratio", "50分修炼达标率", t50o.CultivationRatio, t50n.CultivationRatio, changedKeys, summaryParts);
                CompareInt("tier_50_skill_level_delta", "50分师门技能偏移", t50o.SkillLevelDelta, t50n.SkillLevelDelta, changedKeys, summaryParts);
                CompareDouble("tier_50_pet_equip_mult", "50分宠装倍率", t50o.PetEquipMult, t50n.PetEquipMult, changedKeys, summaryParts);
            }
            if (t70o != null && t70n != null)
            {
                CompareDouble("tier_70_equip_quality_mult", "70分装备倍率", t70o.EquipQualityMult, t70n.EquipQualityMult, changedKeys, summaryParts);
                CompareInt("tier_70_gem_offset_from_cap", "70分宝石满锻差", t70o.GemOffsetFromCap, t70n.GemOffsetFromCap, changedKeys, summaryParts);
                CompareDouble("tier_70_cultivation_ratio", "70分修炼达标率", t70o.CultivationRatio, t70n.CultivationRatio, changedKeys, summaryParts);
                CompareInt("tier_70_skill_level_delta", "70分师门技能偏移", t70o.SkillLevelDelta, t70n.SkillLevelDelta, changedKeys, summaryParts);
                CompareDouble("tier_70_pet_equip_mult", "70分宠装倍率", t70o.PetEquipMult, t70n.PetEquipMult, changedKeys, summaryParts);
            }
            if (t80o != null && t80n != null)
            {
                CompareDouble("tier_80_equip_quality_mult", "80分装备倍率", t80o.EquipQualityMult, t80n.EquipQualityMult, changedKeys, summaryParts);
                CompareInt("tier_80_gem_offset_from_cap", "80分宝石满锻差", t80o.GemOffsetFromCap, t80n.GemOffsetFromCap, changedKeys, summaryParts);
                CompareDouble("tier_80_cultivation_ratio", "80分修炼达标率", t80o.CultivationRatio, t80n.CultivationRatio, changedKeys, summaryParts);
                CompareInt("tier_80_skill_level_delta", "80分师门技能偏移", t80o.SkillLevelDelta, t80n.SkillLevelDelta, changedKeys, summaryParts);
                CompareDouble("tier_80_pet_equip_mult", "80分宠装倍率", t80o.PetEquipMult, t80n.PetEquipMult, changedKeys, summaryParts);
            }
            if (t95o != null && t95n != null)
            {
                CompareDouble("tier_95_equip_quality_mult", "95分装备倍率", t95o.EquipQualityMult, t95n.EquipQualityMult, changedKeys, summaryParts);
                CompareInt("tier_95_skill_level_delta", "95分师门技能偏移", t95o.SkillLevelDelta, t95n.SkillLevelDelta, changedKeys, summaryParts);
                CompareDouble("tier_95_pet_equip_mult", "95分宠装倍率", t95o.PetEquipMult, t95n.PetEquipMult, changedKeys, summaryParts);
            }
        }

        private static void CompareDouble(string key, string label, double oldVal, double newVal, List<string> keys, List<string> parts)
        {
            // Doubles count as changed past a 1e-6 difference, but the summary shows at most two
            // decimals, so 1.001 -> 1.004 is recorded yet reads "1 -> 1".
            if (Math.Abs(oldVal - newVal) > 1e-6) { keys.Add(key); parts.Add($"{label} {oldVal:0.##} -> {newVal:0.##}"); }
        }
        private static void CompareInt(string key, string label, int oldVal, int newVal, List<string> keys, List<string> parts)
        {
            if (oldVal != newVal) { keys.Add(key); parts.Add($"{label} {oldVal} -> {newVal}"); }
        }

        /// <summary>
        /// Replaces only the first tier whose key matches, ignoring case. If none matches, the list
        /// is left unchanged and no error is raised, so a knob for an absent tier is dropped.
        /// </summary>
        private static void UpdateTier(List<BenchmarkTierSpec> tiers, string key, Func<BenchmarkTierSpec, BenchmarkTierSpec> updater)
        {
            for (int i = 0; i < tiers.Count; i++)
            {
                if (string.Equals(tiers[i].TierKey, key, StringComparison.OrdinalIgnoreCase))
                {
                    tiers[i] = updater(tiers[i]);
                    return;
                }
            }
        }

        private static double ReadDouble(JsonElement el, List<string> errors, string key)
        {
            // Only JSON numbers are accepted, so a numeric string like "0.5" is an error. On
            // failure, 0 is returned so parsing can continue and gather further errors.
            if (el.ValueKind == JsonValueKind.Number && el.TryGetDouble(out var d)) return d;
            errors.Add("字段 " + key + " 必须为数字。");
            return 0d;
        }

        private static int ReadInt(JsonElement el, List<string> errors, string key)
        {
            // Fractional numbers such as 1.5, and numbers outside the int range, fail TryGetInt32
            // and are reported as errors, returning 0.
            if (el.ValueKind == JsonValueKind.Number && el.TryGetInt32(out var d)) return d;
            errors.Add("字段 " + key + " 必须为整数。");
            return 0;
        }

        private static void ValidateSkillList(IEnumerable<string> skills, string targetId, List<HealthCheckIssue> issues)
        {
            // Blank entries are skipped. Each failing skill adds one issue whose target is
            // "targetId:skill", using the validator's own message when it gives one and a generic
            // message otherwise.
            foreach (var skill in skills)
            {
                if (string.IsNullOrWhiteSpace(skill)) continue;
                if (!EncounterConfigDomainV2.Default.ValidateFormalSkillReference(skill, out var err))
                {
                    issues.Add(new HealthCheckIssue(HealthDimension.EncounterSkillsValid, "BP_SKILL_INVALID", string.IsNullOrWhiteSpace(err) ? "标准练度技能 [" + skill + "] 未通过正式技能表校验。" : err, targetId + ":" + skill, true));
                }
            }
        }

        private static string BuildNextVersion(string currentVersion)
        {
            // The timestamp is a 14-digit UTC stamp, used only when the current version is not a
            // plain v1.0.N form.
            var ts = DateTimeOffset.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            // "v1.0." is five characters, so Substring(5) is the patch number: "v1.0.7" becomes
            // "v1.0.8". Anything that does not parse as an integer there, such as "v1.0.7a", gets
            // "v1." followed by the timestamp. A null currentVersion throws on StartsWith.
            if (currentVersion.StartsWith("v1.0.", StringComparison.OrdinalIgnoreCase) && int.TryParse(currentVersion.Substring(5), NumberStyles.Integer, CultureInfo.InvariantCulture, out var patch))
            {
                return $"v1.0.{patch + 1}";
            }
            return "v1." + ts;
        }

        private static BenchmarkProfilesBundle CloneBundle(BenchmarkProfilesBundle src)
        {
            // A JSON round trip with the domain's write and read options yields a copy that shares
            // no serialized objects with the source; a null result falls back to a new empty
            // bundle.
            var json = JsonSerializer.Serialize(src, JsonWriteOptions);
            return JsonSerializer.Deserialize<BenchmarkProfilesBundle>(json, JsonReadOptions) ?? new BenchmarkProfilesBundle();
        }

        private static BenchmarkProfilesBundle LoadInitialBundle(string customDataRoot)
        {
            try
            {
                // Looks first at the resolver's path, then at json/director under the custom root.
                // A file is used only if it deserializes with at least one tier and one party
                // slot.
                var path = DataPathResolver.ResolveExistingDataFile("director/benchmark_party_profiles.json", customDataRoot);
                if (!File.Exists(path) && !string.IsNullOrWhiteSpace(customDataRoot))
                {
                    var full = Path.Combine(customDataRoot, "json", "director", "benchmark_party_profiles.json");
                    if (File.Exists(full)) path = full;
                }
                if (File.Exists(path))
                {
                    var json = File.ReadAllText(path);
                    var from = JsonSerializer.Deserialize<BenchmarkProfilesBundle>(json, JsonReadOptions);
                    if (from != null && from.Tiers.Count > 0 && from.PartySlots.Count > 0) return from;
                }
            }
            catch { }
            // Any exception while resolving, reading or parsing is swallowed, and every failure
            // path ends at the embedded default bundle.
            return BuildEmbeddedDefaultBundle();
        }

        #endregion
    }
}
