/*
 * Builds the skill loadout for benchmark pets. BuildPinnedSkillsForPet chooses skills to lock in
 * from star level, tier score, tactical archetype, lineup and matrix role. BuildRawSkillPoolForPet
 * puts those pinned skills first and appends filler skills chosen by tier band.
 * TrimAndDowngradePetSkills walks a raw pool and then a role filler list until a fixed slot count
 * is filled, rewriting downgradable "超级" books, skipping repeated combo families and capping the
 * remaining super books. All three read one process-wide catalog cache that is loaded once under a
 * lock from two JSON files, with hardcoded entries used when data is missing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.DirectorBenchmark;

public sealed partial class BenchmarkProfilesConfigDomain : IVersionedConfigDomain
{
#region 技能池裁剪与填充 (Trim & Downgrade)

    /// <summary>
    /// 填充/裁剪技能池至固定数量，保护系别专属技能，并实施稀有度降级机制
    /// </summary>
    public static string[] TrimAndDowngradePetSkills(
        IReadOnlyList<string> rawPool,
        string effectivePetRole,
        int targetSlots,
        int superSkillCap)
    {
        // Passes no pinned skills, so no "超级" book is exempted from downgrade by being pinned.
        return TrimAndDowngradePetSkills(rawPool, effectivePetRole, targetSlots, superSkillCap, null);
    }

    /// <summary>
    /// Candidates are taken in order, first from rawPool and then from the role filler list, so
    /// earlier entries win both slots and combo families. For example, with targetSlots 3, a raw
    /// pool of one skill adds that skill and then takes filler entries until three are accepted.
    /// </summary>
    public static string[] TrimAndDowngradePetSkills(
        IReadOnlyList<string> rawPool,
        string effectivePetRole,
        int targetSlots,
        int superSkillCap,
        IReadOnlyCollection<string>? pinnedSkills)
    {
        // Example: a targetSlots of 30 becomes 24 and 0 becomes 1. The super cap can never exceed
        // the slot count, so a cap of 10 with 8 slots becomes 8, and a negative cap becomes 0.
        targetSlots = Math.Clamp(targetSlots, 1, 24);
        superSkillCap = Math.Clamp(superSkillCap, 0, targetSlots);
        // Role tests run in priority order: fast_support, then turtle_tank, then the mage check
        // only when neither matched. Any other role uses the last, physical filler list.
        bool isFast = string.Equals(effectivePetRole, "fast_support", StringComparison.OrdinalIgnoreCase);
        bool isTurtle = string.Equals(effectivePetRole, "turtle_tank", StringComparison.OrdinalIgnoreCase);
        bool isMage = !isFast && !isTurtle && IsMagePetRole(effectivePetRole);

        // 保命系/通用词条组（当核心池无法填满指定槽位时作为替补，包含了核心被动与战斗凭证）
        string[] tankComboGeneral = isFast
            ? ["高级敏捷", "高级防御", "高级幸运", "高级招架", "高级反震", "高级神迹", "高级感知", "高级飞行", "高级冥思", "高级慧根", "高级盾气", "高级永恒", "高级精神集中", "高级再生", "高级合纵", "高级驱鬼", "高级强力", "高级吸血", "高级偷袭", "高级夜战", "高级必杀", "高级连击", "高级反击", "高级毒"]
            : isTurtle
                ? ["迟钝", "高级防御", "高级反震", "高级招架", "高级幸运", "高级神迹", "高级冥思", "高级慧根", "高级感知", "高级精神集中", "高级盾气", "高级永恒", "高级再生", "高级合纵", "高级驱鬼", "高级吸血", "高级强力", "高级偷袭", "高级夜战", "高级必杀", "高级连击", "高级反击", "高级毒", "高级独行"]
                : isMage
                    ? ["水漫金山", "高级魔之心", "高级法术暴击", "高级法术连击", "高级法术波动", "高级敏捷", "高级防御", "高级幸运", "高级感知", "高级招架", "高级反震", "高级神迹", "高级飞行", "高级驱鬼", "高级冥思", "高级慧根", "高级合纵", "高级遗志", "高级进击法暴", "高级精神集中", "高级永恒", "高级盾气", "高级再生", "高级反击"]
                    : ["高级必杀", "高级连击", "高级偷袭", "高级夜战", "高级吸血", "高级强力", "高级敏捷", "高级防御", "高级幸运", "高级感知", "高级招架", "高级反震", "高级神迹", "高级飞行", "高级驱鬼", "高级合纵", "高级进击必杀", "高级遗志", "高级冥思", "高级慧根", "高级精神集中", "高级永恒", "高级盾气", "高级再生"];

        // The catalog tells IsSuperTierBook which "超级" names are exclusive, special or of super
        // rarity.
        var catCache = EnsurePetCatalogLoaded();
        // A null or empty input still yields an empty set, so IsSuperTierBook always receives a
        // set.
        var pinnedSet = pinnedSkills is not null && pinnedSkills.Count > 0
            ? new HashSet<string>(pinnedSkills, StringComparer.Ordinal)
            : new HashSet<string>(StringComparer.Ordinal);

        // result, usedFamilies and superUsed are shared with the local AddSkillCandidate, which
        // mutates them on each accepted skill.
        var result = new List<string>(targetSlots);
        var usedFamilies = new HashSet<string>(StringComparer.Ordinal);
        int superUsed = 0;

        // 1. 保护首发系别/专属技能 （如 "诸天正法"）并进行超级降级
        foreach (var sk in rawPool)
        {
            // Stops once every slot is filled, so later raw entries are dropped.
            if (result.Count >= targetSlots) break;
            AddSkillCandidate(sk);
        }

        // 2. 补白池填充 (尽量补齐词组)
        foreach (var sk in tankComboGeneral)
        {
            // Filler is used only for slots the raw pool left empty, and it goes through the same
            // family and cap checks.
            if (result.Count >= targetSlots) break;
            AddSkillCandidate(sk);
        }

        return result.ToArray();

        // Accepts or silently rejects one candidate. When a candidate is rejected, nothing is
        // recorded, so its family stays free for later candidates.
        void AddSkillCandidate(string currentSkillRaw)
        {
            string skill = currentSkillRaw;
            // Example: an unpinned "超级X" that is neither exclusive nor special becomes "高级X" when
            // the catalog's super-rarity set is empty or contains it.
            if (IsSuperTierBook(catCache, skill, pinnedSet))
            {
                skill = skill.Replace("超级", "高级"); // 降级规则
            }

            // | 能力积木家族防覆盖 | 核心 |
            string family = DirectorBenchmarkConstructionKit.GetComboFamily(skill);
            // The family is computed after the downgrade, so the new name's family is the one
            // checked. A blank family never blocks anything.
            if (!string.IsNullOrWhiteSpace(family) && usedFamilies.Contains(family)) return; // 撞车终止判定

            // 只有超图灵神族系技能(原为 超级 系)才占用 "superCap" 配额计数 (核心判定)
            bool isTrueSuper = skill.StartsWith("超级", StringComparison.Ordinal)
                               && !IsSuperTierBook(catCache, skill, pinnedSet);

            // After the rewrite, a name still starting with "超级" is one that IsSuperTierBook
            // exempted, such as a pinned, exclusive or special book. Only such names count toward
            // the cap. With a cap of 1, the second one is skipped.
            if (isTrueSuper && superUsed >= superSkillCap)
            {
                return; // 如果存超级技能等级超过配额，且它无法被降级，极限拦截跳过
            }

            if (isTrueSuper) superUsed++;

            // The family is recorded only after the candidate passed the cap check.
            if (!string.IsNullOrWhiteSpace(family)) usedFamilies.Add(family);
            result.Add(skill);
        }
    }

    #endregion

    #region 机制 35: 构建 PinnedSkills (锁定代表技能系)

    /// <summary>
    /// Returns true only for a "超级" name that may be rewritten to "高级". Pinned, exclusive and
    /// special names and the two hardcoded names are kept. If the catalog has no super-rarity
    /// entries, every other "超级" name counts as downgradable.
    /// </summary>
    private static bool IsSuperTierBook(PetSkillCatalogCache catCache, string sk, IReadOnlySet<string> pinnedSet)
    {
        if (!sk.StartsWith("超级", StringComparison.Ordinal)) return false;
        if (pinnedSet.Contains(sk)) return false;
        if (catCache.ExclusiveSkills.Contains(sk) || catCache.SpecialSkills.Contains(sk)) return false;
        if (sk is "超级三昧真火" or "超级神柚复生") return false;
        return catCache.SuperRaritySkills.Count == 0 || catCache.SuperRaritySkills.Contains(sk);
    }

    /// <summary>
    /// 根据 L01-L17 剧本阵容留空格子，设置具有"原型系绑定键"的开局技能组（如火神宠带孽火，抗暴宠带二重明光）
    /// </summary>
    private static List<string> BuildPinnedSkillsForPet(
        string lineupKey, BenchmarkPartySlotTemplate slot, int subIdx, int tierScore, int starLevel,
        string model, string form, string tacticalArchetype, string matrixRole)
    {
        // Order matters: BuildRawSkillPoolForPet copies this list to the front of the pool, and
        // TrimAndDowngradePetSkills keeps earlier entries first.
        var pinned = new List<string>();
        var catCache = EnsurePetCatalogLoaded();

        // 【1. 神兽原生特技】(星级 1, 2, 3 均强制携带原作品神兽专属特技)
        if (starLevel > 0)
        {
            // Returns an empty list when the model and form pair has no catalog entry.
            var nativeSpecials = GetNativeShenShouSpecialSkills(catCache, model, form);
            foreach (var sp in nativeSpecials)
            {
                // Ordinal duplicate check, so each native special is pinned once.
                if (!pinned.Contains(sp, StringComparer.Ordinal)) pinned.Add(sp);
            }

            // 超级神兔：H5等级星级固定获得诸天正法，H7等级星级固定额外获得力大无穷（火）
            if (string.Equals(model, "超级神兔", StringComparison.Ordinal))
            {
                // Star 2 adds one fixed book, and star 3 or more adds both.
                if (starLevel >= 2 && !pinned.Contains("诸天正法", StringComparer.Ordinal)) pinned.Add("诸天正法");
                if (starLevel >= 3 && !pinned.Contains("力大无穷（火）", StringComparer.Ordinal)) pinned.Add("力大无穷（火）");
            }

            // 超级土地公公(magic)：H5等级星级固定获得葫星高照
            if (string.Equals(model, "超级土地公公", StringComparison.Ordinal)
                && string.Equals(form, "magic", StringComparison.Ordinal)
                && starLevel >= 2)
            {
                if (!pinned.Contains("葫星高照", StringComparer.Ordinal)) pinned.Add("葫星高照");
            }

            // 【2. 战术代表书原型键】 (H5 / H7)
            // 无论哪种星级(H5/H7)均启用独立兽的同系“原型绑定”！
            if (starLevel >= 2)
            {
                // Quota of archetype books: star 2 gets 1, and star 3 or more gets 3 at tierScore
                // ≥ 95, otherwise 2. Example: star 3 with tier 90 gives 2.
                int targetSuperSkillCount = starLevel == 2 ? 1 : (tierScore >= 95 ? 3 : 2);

                // 战术原型 -> 最标志性超神书 (核心)
                string[] bindingRecords = tacticalArchetype switch
                {
                    "speed_shield" => new[] { "净台妙谛", "法术防御", "凝光炼彩", "浮云神马" },
                    "turtle_wall" => new[] { "净台妙谛", "法术防御", "凝光炼彩" },
                    "phys_violent" => new[] { "诸天正法", "出其不意", "风起龙游", "净台妙谛" },
                    "phys_bruiser" => new[] { "净台妙谛", "诸天正法", "出其不意" },
                    "phys_breaker" => new[] { "诸天正法", "出其不意", "净台妙谛" },
                    "phys_stealth" => new[] { "诸天正法", "出其不意", "风起龙游" },
                    "mage_burst" => new[] { "须弥真言", "出其不意", "风起龙游", "净台妙谛" },
                    "mage_bruiser" => new[] { "须弥真言", "净台妙谛", "凝光炼彩", "法术防御" },
                    _ => new[] { "诸天正法", "净台妙谛" }
                };
                // Counts only books that this loop adds, apart from the special case below.
                int written = 0;
                foreach (var sk in bindingRecords)
                {
                    // An already-pinned book is skipped without using quota, so the loop can move
                    // deeper into the list.
                    if (written >= targetSuperSkillCount) break;
                    if (!pinned.Contains(sk, StringComparer.Ordinal))
                    {
                        pinned.Add(sk);
                        written++;
                    }
                    else if (model == "超级神兔" && sk == "诸天正法")
                    {
                        // Example: model 超级神兔 at star 2 with phys_violent already has 诸天正法 from
                        // the step above. That match uses the single quota slot, and nothing else
                        // is added.
                        written++; // 神兔自带诸天正法，已占配额
                    }
                }
            }
        }
        else if (tierScore >= 70) // 低于 DY70 时禁止预绑定超级技能系
        {
            // Reached only when starLevel ≤ 0 and tierScore ≥ 70. The lineup-specific additions
            // here match only when the key, school and first sub-index all match.
            if (tacticalArchetype == "phys_violent" && string.Equals(lineupKey, "L08_blood_drain_percent", StringComparison.OrdinalIgnoreCase)
                && string.Equals(slot.School, "无底洞", StringComparison.Ordinal) && subIdx == 0)
            {
                pinned.Add("夜舞倾城"); // 鬼灵精阵容下的无底洞女鬼语义绑定 (新增体系色的核心支撑)
            }
            else if (tacticalArchetype == "phys_bruiser" && string.Equals(lineupKey, "L03_point_kill_boss", StringComparison.OrdinalIgnoreCase)
                     && string.Equals(slot.School, "化生寺", StringComparison.Ordinal) && subIdx == 0)
            {
                pinned.Add("死亡召唤"); // 点杀流化生寺女魔头死亡召唤(强辅助)
                pinned.Add("壁垒击破"); // 点杀流克抗控
            }

            // 第三矩阵角色的最核心锁定词
            if (matrixRole == "S3_法防配速")
            {
                // This chain is separate from the lineup checks above, so a pet can get skills
                // from both.
                pinned.Add("死亡召唤"); // 法防谷隐身回蓝
                pinned.Add("法术防御"); // 拿死亡召唤已经是法术防御，作为锚点，其它风起龙游等作为可选轮转
                pinned.Add("净台妙谛");
            }
            else if (tacticalArchetype == "speed_shield")
            {
                pinned.Add("净台妙谛"); // 先手减伤最顶级
                // For speed_shield, the second book is added only at tierScore 86 or more.
                if (tierScore >= 86) pinned.Add("法术防御"); // 配速 perfect_balance 锚定为第二核心！
            }
            else if (tacticalArchetype == "turtle_wall")
            {
                pinned.Add("净台妙谛");
                pinned.Add("法术防御");
                // Example: turtle_wall at tier 85 gets two books, and at tier 90 it gets three.
                if (tierScore >= 90) pinned.Add("凝光炼彩");
            }
            else if (tacticalArchetype is "mage_burst" or "mage_bruiser")
            {
                // Both mage archetypes get this first. mage_bruiser then always adds 净台妙谛, while
                // mage_burst adds 出其不意 only at tier 80 or more.
                pinned.Add("须弥真言"); // 法系第一核心超神书
                if (tacticalArchetype == "mage_bruiser") pinned.Add("净台妙谛");
                else if (tierScore >= 80) pinned.Add("出其不意");
            }
            else if (tierScore >= 80)
            {
                // Covers the remaining archetypes at tier 80 or more. phys_bruiser gets one book,
                // and the others get 诸天正法, plus 出其不意 at tier 90 or more.
                pinned.Add(tacticalArchetype == "phys_bruiser" ? "净台妙谛" : "诸天正法");
                if (tierScore >= 90 && tacticalArchetype != "phys_bruiser") pinned.Add("出其不意");
            }
        }

        // 3. 【独立兽语义强绑与稀有度保底】 (对所有星级与档位均强制确认其专属进化避坑底线)
        if (tacticalArchetype == "turtle_wall" && !pinned.Contains("迟钝", StringComparer.Ordinal))
        {
            // This step runs for every star level and tier, including pets that skipped both
            // branches above.
            pinned.Add("迟钝");
        }
        else if (tacticalArchetype == "phys_stealth" && !pinned.Contains("高级隐身", StringComparer.Ordinal))
        {
            // At tier 30 or below, the base name is added instead of the "高级" one.
            pinned.Add(tierScore <= 30 ? "隐身" : "高级隐身");
        }
        else if (tacticalArchetype == "speed_shield")
        {
            // Example: tier 30 gives "敏捷", 80 gives "高级敏捷" and 81 gives "超级敏捷". Because the 超级
            // book is pinned, TrimAndDowngradePetSkills keeps it and counts it toward the super
            // cap.
            string requiredSpdBook = tierScore <= 30 ? "敏捷" : (tierScore <= 80 ? "高级敏捷" : "超级敏捷");
            if (!pinned.Contains(requiredSpdBook, StringComparer.Ordinal)) pinned.Add(requiredSpdBook);
        }

        return pinned;
    }

    #endregion

    #region 构建 RawSkillPool (构筑自然的保命词库候补池)

    /// <summary>
    /// Tier bands are ≤15, ≤30, ≤60 and above 60. Each band returns the pinned skills followed by
    /// that band's archetype list, with duplicates removed.
    /// </summary>
    private static string[] BuildRawSkillPoolForPet(
        BenchmarkTierSpec tier, string lineupKey, string model, string tacticalArchetype, IReadOnlyList<string> pinnedSkills)
    {
        // Pinned skills come first, so trimming reaches them before any filler.
        var pool = new List<string>(pinnedSkills);

        if (tier.Score <= 15)
        {
            // 新手村基础兜底池
            switch (tacticalArchetype)
            {
                // In this lowest band, the physical archetypes have no case of their own and fall
                // to the default list.
                case "speed_shield": AddMany("敏捷", "防御", "幸运", "招架"); break;
                case "turtle_wall": AddMany("迟钝", "防御", "反震", "招架"); break;
                case "mage_burst":
                case "mage_bruiser": AddMany("水攻", "法术连击", "魔之心", "法术暴击"); break;
                default: AddMany("连击", "偷袭", "夜战", "必杀"); break;
            }
            return pool.ToArray();
        }
        else if (tier.Score <= 30)
        {
            // 低保度
            switch (tacticalArchetype)
            {
                case "speed_shield": AddMany("敏捷", "防御", "幸运", "招架", "反震", "神迹"); break;
                case "turtle_wall": AddMany("迟钝", "防御", "反震", "招架", "幸运", "冥思"); break;
                case "phys_stealth": AddMany("隐身", "感知", "必杀", "连击", "偷袭", "夜战"); break;
                case "mage_burst":
                case "mage_bruiser": AddMany("水漫金山", "魔之心", "法术暴击", "法术连击", "法术波动", "敏捷"); break;
                default: AddMany("必杀", "连击", "偷袭", "夜战", "吸血", "强力"); break;
            }
            return pool.ToArray();
        }
        else if (tier.Score <= 60)
        {
            // 高级中保
            switch (tacticalArchetype)
            {
                case "speed_shield": AddMany("高级敏捷", "高级防御", "高级幸运", "高级招架", "高级反震", "高级神迹", "高级感知", "高级飞行", "高级冥思", "高级慧根", "高级盾气"); break;
                case "turtle_wall": AddMany("迟钝", "高级防御", "高级反震", "高级招架", "高级幸运", "高级神迹", "高级冥思", "高级慧根", "高级感知", "高级精神集中", "高级永恒"); break;
                case "phys_stealth": AddMany("高级隐身", "高级感知", "高级必杀", "高级连击", "高级偷袭", "高级夜战", "高级吸血", "高级强力", "高级敏捷", "高级驱鬼"); break;
                case "phys_breaker": AddMany("高级必杀", "高级偷袭", "高级强力", "壁垒击破", "高级夜战", "高级吸血", "高级连击", "高级敏捷", "高级防御", "高级幸运", "高级感知"); break;
                case "phys_bruiser": AddMany("高级必杀", "高级连击", "高级防御", "高级反击", "高级偷袭", "高级夜战", "高级吸血", "高级强力", "高级招架", "高级幸运", "高级反震"); break;
                case "mage_burst":
                case "mage_bruiser":
                    // Only these models change the first mage skill. Every other model gets 水漫金山.
                    string tippedFireSkill = ((model == "超级猪小戒") || (model == "超级红孩儿")) ? "地狱烈火" : (model == "超级土地公公") ? "泰山压顶" : "水漫金山";
                    AddMany(tippedFireSkill, "高级魔之心", "高级法术暴击", "高级法术连击", "高级法术波动", "高级敏捷", "高级防御", "高级幸运", "高级感知", "高级招架", "高级反震");
                    break;
                default: AddMany("高级必杀", "高级连击", "高级偷袭", "高级夜战", "高级吸血", "高级强力", "高级敏捷", "高级防御", "高级幸运", "高级感知", "高级招架"); break;
            }
            return pool.ToArray();
        }
        else
        {
            // Scores 61–69 fall in this band but still produce "高级" names. Example: Add("敏捷")
            // gives "超级敏捷" at 75 and "高级敏捷" at 65.
            bool allowSuper = tier.Score >= 70;
            switch (tacticalArchetype)
            {
                case "speed_shield":
                    AddMany(
                        Add("敏捷"), Add("防御"), Add("幸运"), Add("招架"), Add("反震"), Add("神迹"), Add("感知"), Add("飞行"), Add("冥思"), Add("慧根"),
                        "高级盾气", "高级永恒", "高级精神集中", "高级再生", "高级合纵");
                    break;
                case "turtle_wall":
                    AddMany(
                        "迟钝", Add("防御"), Add("反震"), Add("招架"), Add("幸运"), Add("神迹"), Add("冥思"), Add("慧根"), Add("感知"), Add("精神集中"),
                        "高级盾气", "高级永恒", "高级再生", "高级合纵", "高级驱鬼");
                    break;
                case "phys_stealth":
                    AddMany(
                        "高级隐身", Add("感知"), "高级必杀", Add("连击"), Add("偷袭"), Add("夜战"), Add("吸血"),
                        Add("强力"), Add("敏捷"), Add("驱鬼"), Add("合纵"), "高级进击必杀", "高级遗志");
                    break;
                case "phys_breaker":
                    AddMany(
                        "高级必杀", Add("偷袭"), Add("强力"), Add("夜战"), Add("吸血"), Add("连击"),
                        Add("敏捷"), Add("防御"), Add("幸运"), Add("感知"), Add("招架"), Add("驱鬼"), Add("合纵"), "高级进击必杀", "高级遗志");
                    break;
                case "phys_bruiser":
                    // Puts 高级反击 early for this model and lineup. The later copy in the main list
                    // is then dropped as a duplicate.
                    if ((model == "超级有熊") && string.Equals(lineupKey, "L09_counter_turtle", StringComparison.OrdinalIgnoreCase))
                    {
                        AddMany("高级反击");
                    }
                    AddMany(
                        "高级必杀", Add("连击"), Add("防御"), Add("招架"), Add("反震"), Add("偷袭"), Add("夜战"), Add("吸血"),
                        Add("强力"), Add("幸运"), Add("感知"), Add("神迹"), Add("再生"), "高级反击", Add("合纵"), "高级进击必杀", "高级遗志"
                    );
                    break;
                case "mage_burst":
                case "mage_bruiser":
                {
                    // This band's model mapping also sends 超级赤焰兽 to 地狱烈火, which the 31–60 band
                    // does not.
                    string fireSkill = (model == "超级土地公公") ? "泰山压顶" : ((model == "超级猪小戒" || model == "超级赤焰兽" || model == "超级红孩儿") ? "地狱烈火" : "水漫金山");
                    AddMany(
                        fireSkill, Add("魔之心"), Add("法术暴击"), Add("法术连击"), Add("法术波动"),
                        Add("敏捷"), Add("防御"), Add("幸运"), Add("感知"), Add("招架"), Add("反震"), Add("神迹"),
                        Add("飞行"), Add("驱鬼"), Add("冥思"), Add("慧根"), Add("合纵"), "高级进击法暴", "高级遗志"
                    );
                    break;
                }
                default:
                    AddMany(
                        "高级必杀", Add("连击"), Add("偷袭"), Add("夜战"), Add("吸血"), Add("强力"), Add("敏捷"), Add("防御"), Add("幸运"), Add("感知"),
                        Add("招架"), Add("反震"), Add("神迹"), Add("飞行"), Add("驱鬼"), Add("合纵"), "高级进击必杀", "高级遗志"
                    );
                    break;
            }
            return pool.ToArray();

            // A local function declared after the return. It captures allowSuper and is used only
            // in this band.
            string Add(string baseName) => allowSuper ? "超级" + baseName : "高级" + baseName;
        }

        // Appends in order and skips blank names and any name already present under ordinal
        // comparison. Pinned entries therefore keep their place at the front.
        void AddMany(params string[] skills)
        {
            foreach (var sk in skills)
            {
                if (string.IsNullOrWhiteSpace(sk)) continue;
                if (!pool.Contains(sk, StringComparer.Ordinal)) pool.Add(sk);
            }
        }
    }

    #endregion

    #region 全局动态技能库构建与神兽缓存器

    /// <summary>
    /// Returns the list held in the cache itself when it is non-empty. Otherwise it returns a new
    /// empty list.
    /// </summary>
    private static List<string> GetNativeShenShouSpecialSkills(PetSkillCatalogCache catCache, string model, string form)
    {
        if (catCache.NativeShenShouSpecialSkills.TryGetValue((model, form), out var skills) && skills.Count > 0)
        {
            return skills;
        }
        return new List<string>();
    }

    /// <summary>
    /// Double-checked lazy load: the unlocked check serves the common path, and the second check
    /// inside the lock stops two threads building the cache. customDataRoot only has an effect on
    /// the first load, and later calls return the cached instance whatever is passed.
    /// </summary>
    private static PetSkillCatalogCache EnsurePetCatalogLoaded(string? customDataRoot = null)
    {
        if (_petCatalogCache is not null) return _petCatalogCache;
        lock (PetCatalogLock)
        {
            if (_petCatalogCache is not null) return _petCatalogCache;
            var cache = new PetSkillCatalogCache();

            // If the file is missing, the catalog sets stay empty and the fallback below fills
            // them.
            var skillsPath = ResolveDataFileWithFallback("skill_catalog/召唤兽技能.json", customDataRoot);
            if (File.Exists(skillsPath))
            {
                try
                {
                    // Any read or parse exception is swallowed, and the cache keeps the entries
                    // added before the failure.
                    using var doc = JsonDocument.Parse(File.ReadAllText(skillsPath));
                    if (doc.RootElement.TryGetProperty("skills", out var skillsArr) && skillsArr.ValueKind == JsonValueKind.Array)
                    {
                        foreach (var sk in skillsArr.EnumerateArray())
                        {
                            // Entries with no string name, or a blank one, are ignored. Flags
                            // count only when they are the JSON literal true.
                            string name = sk.TryGetProperty("name", out var nameEl) && nameEl.ValueKind == JsonValueKind.String ? nameEl.GetString() ?? "" : "";
                            if (string.IsNullOrWhiteSpace(name)) continue;

                            bool isEx = sk.TryGetProperty("is_exclusive", out var exEl) && exEl.ValueKind == JsonValueKind.True;
                            bool isSp = sk.TryGetProperty("is_special", out var spEl) && spEl.ValueKind == JsonValueKind.True;
                            string rarity = sk.TryGetProperty("rarity", out var ratEl) && ratEl.ValueKind == JsonValueKind.String ? ratEl.GetString() ?? "" : "";

                            if (isEx) cache.ExclusiveSkills.Add(name);
                            if (isSp) cache.SpecialSkills.Add(name);
                            // Rarity must equal "超级" exactly, and this set drives IsSuperTierBook.
                            if (string.Equals(rarity, "超级", StringComparison.Ordinal)) cache.SuperRaritySkills.Add(name);
                        }
                    }
                }
                catch { }
            }

            // The hardcoded lists apply only when neither set got an entry from the file. A file
            // that yields only super-rarity entries still triggers them.
            if (cache.ExclusiveSkills.Count == 0 && cache.SpecialSkills.Count == 0)
            {
                // 安全 fallback 补充补全孤僻系规则
                string[] fb_ex = { "月光", "天降灵葫", "食指大动", "迅风出击", "北冥之渊", "水击三千", "逍遥游", "扶摇万里", "超级三昧真火", "桀骜自恃", "圣婴大王", "叱咤风云", "流沙轻音" };
                string[] fb_sp = { "理直气壮", "善恶有报", "狂莽一击", "剑荡四方", "苍鸾怒击", "浮云神马", "力劈华山", "超级神柚复生", "须弥真言", "上古灵符", "净台妙谛", "八凶法阵", "诸天正法", "昼伏夜出", "神出鬼没", "溜之大吉", "嗜血追击", "龙魂", "千钧一怒", "惊心一剑", "夜舞倾城", "死亡召唤", "法术防御", "凝光炼彩", "出其不意", "风起龙游" };
                foreach (var x in fb_ex) cache.ExclusiveSkills.Add(x);
                foreach (var x in fb_sp) cache.SpecialSkills.Add(x);
            }

            // 加载神兽原生特技字典表
            var petsPath = ResolveDataFileWithFallback("pets/pets.json", customDataRoot);
            // Must run after the skill sets are filled, because ExtractFormSkills keeps only names
            // found in the exclusive or special sets.
            if (File.Exists(petsPath))
            {
                try
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(petsPath));
                    foreach (var petProp in doc.RootElement.EnumerateObject())
                    {
                        var petEl = petProp.Value;
                        // The two skill-table properties map to the forms "physic" and "magic",
                        // which make up the cache key together with the pet's property name.
                        ExtractFormSkills(petEl, "携带技能表", petProp.Name, "physic", cache);
                        ExtractFormSkills(petEl, "携带技能表_法术", petProp.Name, "magic", cache);
                    }
                }
                catch { }
            }

            // 防御性庇护兜底：写入核心神兽原生特技
            EnsureFallbackNativeEntry(cache, "超级玉兔", "magic", "月光");
            // These entries fill only model and form pairs that the pets file did not supply, so
            // the file data takes precedence.
            EnsureFallbackNativeEntry(cache, "超级土地公公", "magic", "天降灵葫");
            EnsureFallbackNativeEntry(cache, "超级猪小戒", "magic", "食指大动");
            EnsureFallbackNativeEntry(cache, "超级神狗", "physic", "理直气壮");
            EnsureFallbackNativeEntry(cache, "超级灵鹿", "physic", "善恶有报");
            EnsureFallbackNativeEntry(cache, "超级有熊", "physic", "狂莽一击");
            EnsureFallbackNativeEntry(cache, "超级海豚", "physic", "剑荡四方");
            EnsureFallbackNativeEntry(cache, "超级青鸾", "physic", "苍鸾怒击");
            EnsureFallbackNativeEntry(cache, "超级飞廉", "physic", "迅风出击");
            // The same model can have separate lists for each form.
            EnsureFallbackNativeEntry(cache, "超级鲲鹏", "physic", "北冥之渊", "水击三千", "逍遥游");
            EnsureFallbackNativeEntry(cache, "超级鲲鹏", "magic", "北冥之渊", "扶摇万里", "逍遥游");
            EnsureFallbackNativeEntry(cache, "超级神马", "physic", "浮云神马");
            EnsureFallbackNativeEntry(cache, "超级红孩儿", "magic", "超级三昧真火", "桀骜自恃", "圣婴大王");
            EnsureFallbackNativeEntry(cache, "超级神牛", "physic", "力劈华山");
            EnsureFallbackNativeEntry(cache, "超级神柚", "physic", "超级神柚复生");
            EnsureFallbackNativeEntry(cache, "超级小白龙", "magic", "叱咤风云");
            EnsureFallbackNativeEntry(cache, "超级六耳猕猴", "magic", "须弥真言", "上古灵符");
            EnsureFallbackNativeEntry(cache, "超级飞天", "magic", "流沙轻音", "净台妙谛");
            EnsureFallbackNativeEntry(cache, "超级赤焰兽", "magic", "八凶法阵");
            EnsureFallbackNativeEntry(cache, "超级神鼠", "physic", "神出鬼没", "昼伏夜出", "溜之大吉");
            EnsureFallbackNativeEntry(cache, "超级神虎", "physic", "嗜血追击");
            EnsureFallbackNativeEntry(cache, "超级神龙", "magic", "龙魂");
            EnsureFallbackNativeEntry(cache, "超级神羊", "physic", "千钧一怒");
            EnsureFallbackNativeEntry(cache, "超级白泽", "magic", "上古灵符");
            EnsureFallbackNativeEntry(cache, "超级灵狐", "physic", "惊心一剑");

            // The field is assigned only after the cache is fully built, so the unlocked check
            // above never returns a half-filled cache.
            _petCatalogCache = cache;
            return cache;
        }
    }

    /// <summary>
    /// Table items may be objects with a "技能" string or plain strings, and other shapes are
    /// skipped. Only exclusive or special skills that are not banned are kept, once each.
    /// </summary>
    private static void ExtractFormSkills(JsonElement petEl, string propName, string modelName, string form, PetSkillCatalogCache cache)
    {
        if (!petEl.TryGetProperty(propName, out var skillArr) || skillArr.ValueKind != JsonValueKind.Array) return;

        var list = new List<string>();
        foreach (var item in skillArr.EnumerateArray())
        {
            string skill = item.ValueKind == JsonValueKind.Object && item.TryGetProperty("技能", out var skEl) && skEl.ValueKind == JsonValueKind.String ? skEl.GetString() ?? "" : (item.ValueKind == JsonValueKind.String ? item.GetString() ?? "" : "");
            if (string.IsNullOrWhiteSpace(skill)) continue;

            if ((cache.ExclusiveSkills.Contains(skill) || cache.SpecialSkills.Contains(skill)) && !IsBannedBenchmarkSkillOrEffect(skill))
            {
                if (!list.Contains(skill, StringComparer.Ordinal))
                {
                    list.Add(skill);
                }
            }
        }

        if (list.Count > 0)
        {
            // Written only when something survived the filter, and it replaces any earlier list
            // for the same key.
            cache.NativeShenShouSpecialSkills[(modelName, form)] = list;
        }
    }

    private static void EnsureFallbackNativeEntry(PetSkillCatalogCache cache, string model, string form, params string[] skills)
    {
        if (!cache.NativeShenShouSpecialSkills.ContainsKey((model, form)))
        {
            // Copies the params array into a new list for the cache.
            cache.NativeShenShouSpecialSkills[(model, form)] = skills.ToList();
        }
    }

    /// <summary>
    /// Lookup order: the resolver with the custom root, then the custom root's "json" folder, then
    /// the resolver with no root. The last result is returned even if the file does not exist,
    /// which is why callers check File.Exists.
    /// </summary>
    private static string ResolveDataFileWithFallback(string relativePath, string? customDataRoot)
    {
        var res = DataPathResolver.ResolveExistingDataFile(relativePath, customDataRoot);
        if (File.Exists(res)) return res;

        if (!string.IsNullOrWhiteSpace(customDataRoot))
        {
            // Converts '/' separators in the relative path to the platform separator before
            // combining.
            var explicitPath = Path.Combine(customDataRoot, "json", relativePath.Replace('/', Path.DirectorySeparatorChar));
            if (File.Exists(explicitPath)) return explicitPath;
        }
        var globalPath = DataPathResolver.ResolveExistingDataFile(relativePath, null);
        return globalPath;
    }

    #endregion

    #region 机制 8: 自动匹配核心 Body/Pill

    /// <summary>按队伍定位生成内丹名称列表（附带层数）。</summary>
    private static IReadOnlyList<string> BuildInnerPillNames(int count, int lv, string role)
    {
        // A zero or negative count or level gives an empty list.
        if (count <= 0 || lv <= 0)
        {
            return Array.Empty<string>();
        }

        string[] ordered = role switch
        {
            "mage" => ["灵光", "静岳", "矫健", "迅敏", "玄武躯", "阴阳护"],
            "fast_support" => ["迅敏", "矫健", "静岳", "阴阳护", "玄武躯", "龙胄铠"],
            "turtle_tank" => ["静岳", "玄武躯", "龙胄铠", "阴阳护", "凛冽气", "矫健"],
            _ => ["迅敏", "矫健", "静岳", "阴阳护", "玄武躯", "凛冽气"],
        };
        // Example: count 2, lv 3, role "mage" gives "灵光(3层)" and "静岳(3层)". Any count above 6 is
        // capped at the six names listed.
        return ordered.Take(Math.Min(count, ordered.Length)).Select(n => $"{n}({lv}层)").ToArray();
    }

    #endregion
}
