/*
 * Runs static health checks over a gameplay blueprint and returns a report or a flat list of
 * issues. Each issue carries a health dimension, a code, a message and a target id.
 * CheckBlueprintIssues first checks the entry NPC and the stage list, then walks every block of
 * every stage. For each block it runs a check specific to its type, then checks the encounter and
 * reward-table references the block makes. While it walks, it sets flags that cross-stage rules
 * use after the loop. Optional validators and config domains passed to the constructor switch
 * individual checks on; when one is absent, its check is skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lordemex.SharedLogic.Battle.EncounterV2;
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.EconomyProcess;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.GameplayProcess;

/// <summary>
/// Holds only what the constructor was given, so one instance can check any number of blueprints.
/// The economy domain may be asked to load default seeds on the first call that finds its marker
/// table missing.
/// </summary>
public sealed class GameplayHealthChecker
{
    /// <summary>
    /// When null, CheckBlueprintIssues falls back to EncounterConfigDomainV2.Default for encounter,
    /// lineup, unit and skill lookups.
    /// </summary>
    private readonly EncounterConfigDomainV2 _encounterDomain;
    /// <summary>
    /// When null, the default seed load and every reward-table lookup are skipped, so blueprints
    /// that reference unregistered tables raise no table issues.
    /// </summary>
    private readonly EconomyRewardsConfigDomain _economyDomain;
    /// <summary>
    /// Takes scene id then NPC id. It is consulted only when the entry NPC exists and both ids are
    /// positive; when null, reachability is not checked.
    /// </summary>
    private readonly Func<int, int, bool> _npcReachableValidator;
    /// <summary>
    /// Called with a non-blank B1 required_story_gate value; when null, B1 gates are accepted
    /// unchecked.
    /// </summary>
    private readonly Func<string, bool> _storyGateValidator;

    /// <summary>
    /// Every dependency is optional, so a bare instance still runs all the structural checks that
    /// need no external lookup.
    /// </summary>
    public GameplayHealthChecker(
        EncounterConfigDomainV2? encounterDomain = null,
        EconomyRewardsConfigDomain? economyDomain = null,
        Func<int, int, bool>? npcReachableValidator = null,
        Func<string, bool>? storyGateValidator = null)
    {
        _encounterDomain = encounterDomain;
        _economyDomain = economyDomain;
        _npcReachableValidator = npcReachableValidator;
        _storyGateValidator = storyGateValidator;
    }

    /// <summary>
    /// Wraps the issue list in a report under the fixed area name "gameplays". The version comes
    /// from the override when it is non-blank, otherwise from blueprint.Version, otherwise from a
    /// literal fallback. For example, an override of "  " with a blank blueprint version falls
    /// through to the literal.
    /// </summary>
    public HealthCheckReport CheckBlueprint(GameplayBlueprint blueprint, string? versionOverride = null)
    {
        ArgumentNullException.ThrowIfNull(blueprint, nameof(blueprint));
        var issues = CheckBlueprintIssues(blueprint);
        var version = string.IsNullOrWhiteSpace(versionOverride) ? blueprint.Version : versionOverride!;
        return new HealthCheckReport("gameplays", string.IsNullOrWhiteSpace(version) ? "v1.0.0" : version, issues);
    }

    /// <summary>
    /// Alias with the same arguments and the same result as CheckBlueprint.
    /// </summary>
    public HealthCheckReport EvaluateBlueprint(GameplayBlueprint blueprint, string? versionOverride = null)
        => CheckBlueprint(blueprint, versionOverride);

    /// <summary>
    /// 返回合规检测问题项明细集合
    /// </summary>
    public IReadOnlyList<HealthCheckIssue> CheckBlueprintIssues(GameplayBlueprint blueprint)
    {
        // 尝试自动加载默认经济种子表进行动态对齐（测试与仿真环境下解决跨项目目录问题的精准齐套）
        if (_economyDomain != null && !_economyDomain.TryGetTable("rt_zhuagui_ring_base", out _))
        {
            // The seed load runs only while the table "rt_zhuagui_ring_base" is absent, so once
            // seeds register it, later calls skip the load. Any exception from path resolution or
            // loading is swallowed, and the check continues with whatever tables the domain
            // already holds.
            try
            {
                var dataRoot = DataPathResolver.ResolveDataJsonRoot();
                // Seeds are looked up from the parent of the resolved data directory. If the data
                // directory has no parent, as at a filesystem root, the directory itself is used.
                var parentPath = Directory.GetParent(dataRoot)?.FullName ?? dataRoot;
                _economyDomain.TryLoadDefaultSeeds(parentPath);
            }
            catch
            {
                // 幂等异常容错处理
            }
        }

        // Issues are appended in check order: entry, stages, per-stage and per-block checks,
        // knobs, then the global rules. Callers see them in that order.
        var issues = new List<HealthCheckIssue>();
        // The placeholder only labels messages and targets. The ledger check below still tests the
        // raw GameplayId, so a blank id is both labelled and reported.
        var gpId = string.IsNullOrWhiteSpace(blueprint.GameplayId) ? "<empty_gameplay_id>" : blueprint.GameplayId;

        // ==============================================
        // 1. EntryReachable 可入口铁律
        // ==============================================
        if (blueprint.EntryNpc == null || blueprint.EntryNpc.SceneId <= 0 || blueprint.EntryNpc.NpcId <= 0)
        {
            // A null entry NPC, or a scene or NPC id of zero or less, fails here, and the
            // reachability validator is then not called. For example, scene 0 with npc 12 gives
            // GP_ENTRY_NPC_INVALID only.
            issues.Add(new HealthCheckIssue(
                HealthDimension.EntryReachable,
                "GP_ENTRY_NPC_INVALID",
                $"玩法 [{gpId}] 入口 NPC 配置缺失或非法（scene_id 与 npc_id 必须大于 0）。",
                gpId));
        }
        else if (_npcReachableValidator != null && !_npcReachableValidator(blueprint.EntryNpc.SceneId, blueprint.EntryNpc.NpcId))
        {
            // Reached only when both ids are positive and a validator was supplied; a false return
            // from the validator produces this issue.
            issues.Add(new HealthCheckIssue(
                HealthDimension.EntryReachable,
                "GP_ENTRY_NPC_UNREACHABLE",
                $"玩法 [{gpId}] 入口 NPC (scene={blueprint.EntryNpc.SceneId}, npc={blueprint.EntryNpc.NpcId}) 不存在或位于不可达阻挡点。",
                gpId));
        }

        if (blueprint.Stages == null || blueprint.Stages.Count == 0)
        {
            // An empty or null stage list ends the check here. The ledger, block, knob, hardcore
            // and reward-mint rules then never run, so only entry issues and this one are
            // returned.
            issues.Add(new HealthCheckIssue(
                HealthDimension.EntryReachable,
                "GP_STAGES_EMPTY",
                $"玩法 [{gpId}] 阶段列表(stages)为空。",
                gpId));
            return issues;
        }

        // ==============================================
        // 2. LedgerConnected 经济总账连接铁律
        // ==============================================
        if (string.IsNullOrWhiteSpace(blueprint.GameplayId) || string.IsNullOrWhiteSpace(blueprint.EconomyLayer))
        {
            // Both a blank gameplay id and a blank economy layer produce the same single issue.
            issues.Add(new HealthCheckIssue(
                HealthDimension.LedgerConnected,
                "GP_ECONOMY_LAYER_MISSING",
                $"玩法 [{gpId}] 缺少合法的 gameplay_id 或 economy_layer，无法接入经济总账对账。",
                gpId));
        }

        // Stage ids are matched case-insensitively, and blank ids are left out, so next="Boss"
        // resolves to a stage "boss". Duplicate ids collapse into one entry and are not reported.
        var stageIds = new HashSet<string>(
            blueprint.Stages.Where(s => !string.IsNullOrWhiteSpace(s.StageId)).Select(s => s.StageId),
            StringComparer.OrdinalIgnoreCase);

        // These flags gather facts across all stages and blocks. They are read only after the
        // loop, by the hardcore and unbounded-reward rules.
        bool hasMeritConfigured = false;
        bool hasWeeklyTowerCap = false;
        bool hasDecayB11 = false;
        bool hasRewardB10 = false;
        bool hasTowerB13 = false;

        // "hardcore" and "raid" are treated alike and compared ignoring case. A null Category is
        // neither.
        bool isHardcore = string.Equals(blueprint.Category, "hardcore", StringComparison.OrdinalIgnoreCase) ||
                          string.Equals(blueprint.Category, "raid", StringComparison.OrdinalIgnoreCase);

        // A single domain instance serves every encounter lookup in this call. If it ends up null,
        // only the test-stub name check runs on encounter refs.
        var dom = _encounterDomain ?? EncounterConfigDomainV2.Default;

        foreach (var stage in blueprint.Stages)
        {
            // A. next 跳转不悬空
            if (!string.IsNullOrWhiteSpace(stage.Next) && !stageIds.Contains(stage.Next))
            {
                // A blank next counts as no jump. A non-blank next that names no stage is reported
                // under LockoutConfigured, targeted at gameplay:stage.
                issues.Add(new HealthCheckIssue(
                    HealthDimension.LockoutConfigured,
                    "GP_STAGE_NEXT_NOT_FOUND",
                    $"玩法 [{gpId}] 阶段 [{stage.StageId}] 的跳转目标 next='{stage.Next}' 不存在。",
                    $"{gpId}:{stage.StageId}"));
            }

            foreach (var block in stage.Blocks)
            {
                var bt = block.NormalizedBlockType;
                // The block id uses the normalized type, so two blocks of the same type in one
                // stage produce identical targets.
                var blockId = $"{gpId}:{stage.StageId}:{bt}";

                // 按积木类型进行专属自检
                switch (bt)
                {
                    case "B1": // StoryGate
                    {
                        // A missing or blank gate passes, as does any gate when no story-gate
                        // validator was given.
                        var gate = block.GetString("required_story_gate", "");
                        if (!string.IsNullOrWhiteSpace(gate) && _storyGateValidator != null &&
                            !_storyGateValidator(gate))
                        {
                            issues.Add(new HealthCheckIssue(
                                HealthDimension.EntryReachable,
                                "GP_B1_STORY_GATE_MISSING",
                                $"玩法 [{gpId}] B1 引用的主线水闸 [{gate}] 未定义。",
                                blockId));
                        }

                        break;
                    }
                    case "B2": // EntryResourceConsumption / TimeRhythm
                    {
                        var merit = block.GetInt("cost_merit", 0);
                        // cost_merit is read both as a single int and as an int list, so either a
                        // positive scalar or any positive list entry counts. For example, [0, 5]
                        // sets the merit flag.
                        var multiMerit = block.GetIntList("cost_merit");
                        if (merit > 0 || multiMerit.Any(m => m > 0))
                        {
                            hasMeritConfigured = true;
                        }

                        // A positive max_quota counts as a periodic cap for both global rules
                        // below.
                        var maxQuota = block.GetInt("max_quota", 0);
                        if (maxQuota > 0)
                        {
                            hasWeeklyTowerCap = true;
                        }

                        break;
                    }
                    case "B4": // DynamicRiftMechanism
                    {
                        var scenes = block.GetIntList("candidate_scenes");
                        // The scene count defaults to the list length. An issue is raised only
                        // when the list is empty and the count is zero or less, so an empty list
                        // with candidate_scene_count 3 passes.
                        var count = block.GetInt("candidate_scene_count", scenes.Count);
                        if (scenes.Count == 0 && count <= 0)
                        {
                            issues.Add(new HealthCheckIssue(
                                HealthDimension.EntryReachable,
                                "GP_B4_CANDIDATE_SCENES_EMPTY",
                                $"玩法 [{gpId}] B4 动态投放积木未配置合法的候选地图池(candidate_scenes)。",
                                blockId));
                        }

                        break;
                    }
                    case "B5": // BranchNode
                    {
                        // Only an array-valued branches param is inspected. Entries that are not
                        // objects, lack target_stage, hold a non-string value or hold a blank
                        // string are ignored.
                        if (block.TryGetParam("branches", out var branchesElem) &&
                            branchesElem.ValueKind == System.Text.Json.JsonValueKind.Array)
                        {
                            foreach (var br in branchesElem.EnumerateArray())
                            {
                                if (br.ValueKind == System.Text.Json.JsonValueKind.Object &&
                                    br.TryGetProperty("target_stage", out var tsElem) &&
                                    tsElem.ValueKind == System.Text.Json.JsonValueKind.String)
                                {
                                    var target = tsElem.GetString();
                                    if (!string.IsNullOrWhiteSpace(target) && !stageIds.Contains(target))
                                    {
                                        issues.Add(new HealthCheckIssue(
                                            HealthDimension.LockoutConfigured,
                                            "GP_B5_DEAD_BRANCH_STAGE",
                                            $"玩法 [{gpId}] B5 分支跳转目标阶段 '{target}' 不存在。",
                                            blockId));
                                    }
                                }
                            }
                        }

                        break;
                    }
                    case "B7": // ItemSubmission
                    {
                        // Only an explicitly empty array is reported. A missing demand_pools
                        // param, or one that is not an array, raises nothing.
                        if (block.TryGetParam("demand_pools", out var demands) &&
                            demands.ValueKind == System.Text.Json.JsonValueKind.Array &&
                            demands.GetArrayLength() == 0)
                        {
                            issues.Add(new HealthCheckIssue(
                                HealthDimension.ItemFieldsComplete,
                                "GP_B7_DEMAND_POOLS_EMPTY",
                                $"玩法 [{gpId}] B7 物资/召唤兽上交积木的 demand_pools 为空。",
                                blockId));
                        }

                        // Only an explicit JSON false fails. A missing value, or true, passes this
                        // rule.
                        if (block.TryGetParam("forbid_locked_or_gem_gear", out var forbid) &&
                            forbid.ValueKind == System.Text.Json.JsonValueKind.False)
                        {
                            issues.Add(new HealthCheckIssue(
                                HealthDimension.PoolBindingCompliant,
                                "GP_B7_ANTI_SWALLOW_DISABLED",
                                $"玩法 [{gpId}] B7 违反防误吞铁律（严禁关闭 forbid_locked_or_gem_gear）。",
                                blockId));
                        }

                        break;
                    }
                    case "B8": // LoopCardGrantAndUnlock
                    {
                        // Without rings_per_round, the stage's LoopUntilRing is used, and 10 when
                        // that is null. For example, LoopUntilRing 0 with no param gives 0 and
                        // raises GP_B8_INVALID_RINGS.
                        var ringsPerRound = block.GetInt("rings_per_round", stage.LoopUntilRing ?? 10);
                        if (ringsPerRound <= 0)
                        {
                            issues.Add(new HealthCheckIssue(
                                HealthDimension.LockoutConfigured,
                                "GP_B8_INVALID_RINGS",
                                $"玩法 [{gpId}] B8 每轮环数(rings_per_round)必须大于 0。",
                                blockId));
                        }

                        break;
                    }
                    case "B9": // AmbushSideStream
                    {
                        // The limit is validated only when the param is present; an absent param
                        // is not an issue.
                        if (block.TryGetParam("max_ambushes_per_run", out _))
                        {
                            var maxAmb = block.GetInt("max_ambushes_per_run", 4);
                            if (maxAmb <= 0)
                            {
                                issues.Add(new HealthCheckIssue(
                                    HealthDimension.LockoutConfigured,
                                    "GP_B9_INVALID_MAX_AMBUSHES",
                                    $"玩法 [{gpId}] B9 单程劫镖上限(max_ambushes_per_run)必须大于 0。",
                                    blockId));
                            }
                        }

                        break;
                    }
                    case "B10": // RewardRecipe
                        // B10 only sets a flag here; its reward-reference check runs after the
                        // switch with the other reward checks.
                        hasRewardB10 = true;
                        break;
                    case "B11": // DebtLedgerAwardRecipe
                    {
                        hasDecayB11 = true;
                        // Only an explicit false for double_point_isolation is reported. The block
                        // still sets hasDecayB11 whatever this value is.
                        if (block.TryGetParam("double_point_isolation", out var iso) &&
                            iso.ValueKind == System.Text.Json.JsonValueKind.False)
                        {
                            issues.Add(new HealthCheckIssue(
                                HealthDimension.PoolBindingCompliant,
                                "GP_B11_DOUBLE_ISOLATION_DISABLED",
                                $"玩法 [{gpId}] B11 违反双倍经验点隔离铁律（严禁关闭双倍点对功德与高难掉落的隔离）。",
                                blockId));
                        }

                        break;
                    }
                    case "B12": // StochasticEvent
                    {
                        // A missing ttl_seconds defaults to 1800 and passes, so only an explicit
                        // value of zero or less is reported.
                        var ttl = block.GetInt("ttl_seconds", 1800);
                        if (ttl <= 0)
                        {
                            issues.Add(new HealthCheckIssue(
                                HealthDimension.LockoutConfigured,
                                "GP_B12_MISSING_TTL",
                                $"玩法 [{gpId}] B12 奇遇派生实体必须配置大于 0 的 ttl_seconds 自动清理时间，防内存泄漏。",
                                blockId));
                        }

                        break;
                    }
                    case "B13": // TowerCharge
                    {
                        // Any B13 block counts as a periodic cap for both global rules, even when
                        // its parameters fail the checks below.
                        hasTowerB13 = true;
                        if (block.TryGetParam("tower_mode", out _))
                        {
                            // Checked only when tower_mode is present, against four accepted modes
                            // compared ignoring case. For example, "Monthly_30" passes and
                            // "weekly" fails.
                            var mode = block.GetString("tower_mode", "monthly_30");
                            if (!string.Equals(mode, "monthly_30", StringComparison.OrdinalIgnoreCase) &&
                                !string.Equals(mode, "abyss_100_rollback", StringComparison.OrdinalIgnoreCase) &&
                                !string.Equals(mode, "per_life_milestone", StringComparison.OrdinalIgnoreCase) &&
                                !string.Equals(mode, "endless_wave_score", StringComparison.OrdinalIgnoreCase))
                            {
                                issues.Add(new HealthCheckIssue(
                                    HealthDimension.LockoutConfigured,
                                    "GP_B13_INVALID_TOWER_MODE",
                                    $"玩法 [{gpId}] B13 爬塔模式 [{mode}] 非法（仅支持 monthly_30 / abyss_100_rollback / per_life_milestone / endless_wave_score）。",
                                    blockId));
                            }
                        }

                        if (block.TryGetParam("weekly_xianyu_pool_cap", out _))
                        {
                            // Checked only when present; an explicit cap of zero or less is
                            // reported.
                            var cap = block.GetInt("weekly_xianyu_pool_cap", 2000);
                            if (cap <= 0)
                            {
                                issues.Add(new HealthCheckIssue(
                                    HealthDimension.PoolBindingCompliant,
                                    "GP_B13_XIANYU_POOL_UNPROTECTED",
                                    $"玩法 [{gpId}] B13 周仙玉奖池硬顶(weekly_xianyu_pool_cap)必须大于 0。",
                                    blockId));
                            }
                        }

                        break;
                    }
                    case "B15": // WipeExemptRoster
                    {
                        if (block.TryGetParam("enable_wipe_penalty_above_lv", out _))
                        {
                            // Checked only when present; the threshold is inclusive at 30. For
                            // example, 25 is reported, while 30 and above pass.
                            var exemptLv = block.GetInt("enable_wipe_penalty_above_lv", 30);
                            if (exemptLv < 30)
                            {
                                issues.Add(new HealthCheckIssue(
                                    HealthDimension.PoolBindingCompliant,
                                    "GP_B15_BEGINNER_EXEMPT_VIOLATION",
                                    $"玩法 [{gpId}] B15 违反新手保护铁律（<30 级严禁开启团灭重罚，enable_wipe_penalty_above_lv 必须 >= 30）。",
                                    blockId));
                            }
                        }

                        break;
                    }
                    case "B16": // DualRosterContinuousChallenge
                        // B16 rules live in the public static method so that outside callers can
                        // run them alone; here their issues are appended inline.
                        issues.AddRange(CheckB16StaticHealth(blueprint, stage, block));
                        break;
                    case "B18": // ContinuousWaveMiniSim
                    {
                        // Missing knobs take defaults that pass. The heal ratio must lie between 0
                        // and 1 inclusive, so 1.5 or -0.1 fails, as do zero waves or zero rounds.
                        var maxWaves = block.GetInt("max_waves", 5);
                        var maxRounds = block.GetInt("max_total_rounds", 30);
                        var healRatio = block.GetDouble("wave_heal_ratio", 0.1);
                        if (maxWaves < 1 || maxRounds < 1 || healRatio < 0.0 || healRatio > 1.0)
                        {
                            issues.Add(new HealthCheckIssue(
                                HealthDimension.LockoutConfigured,
                                "GP_B18_INVALID_WAVE_KNOBS",
                                $"玩法 [{gpId}] B18 连续波次参数异常（max_waves={maxWaves}, max_total_rounds={maxRounds}, wave_heal_ratio={healRatio:0.##}）。",
                                blockId));
                        }

                        break;
                    }
                }

                // ==============================================
                // 3. EncounterSkillsValid 敌群/技能校验
                // ==============================================
                var encRefs = StageCardCompiler.ExtractEncounterRefsFromBlock(block);
                // Encounter refs are pulled from every block, whatever its type. A ref containing
                // "-test" or ending in "_test", ignoring case, is reported and never looked up.
                // For example, both "wolf_test" and "wolf-test-2" are reported.
                foreach (var encounterRef in encRefs)
                {
                    if (encounterRef.Contains("-test", StringComparison.OrdinalIgnoreCase) || encounterRef.EndsWith("_test", StringComparison.OrdinalIgnoreCase))
                    {
                        issues.Add(new HealthCheckIssue(
                            HealthDimension.EncounterSkillsValid,
                            "GP_ENCOUNTER_TEST_STUB",
                            $"玩法 [{gpId}] 引用了非法的测试桩敌群 [{encounterRef}]。",
                            blockId));
                    }
                    else if (dom != null && dom.TryGetEncounter(encounterRef, out var def))
                    {
                        // A missing lineup, a slot with a blank unit template, or an unknown unit
                        // template is skipped silently; only skills of resolved units are
                        // validated.
                        if (dom.TryGetLineup(def.LineupId, out var lineup))
                        {
                            foreach (var slot in lineup.Slots)
                            {
                                if (!string.IsNullOrWhiteSpace(slot.UnitTemplateId) &&
                                    dom.TryGetUnitTemplate(slot.UnitTemplateId, out var unit))
                                {
                                    foreach (var sid in unit.SkillIds)
                                    {
                                        // A skill that fails the domain's formal check is still
                                        // accepted if its trimmed text is in the constant-name
                                        // set. Only skills that fail both checks are reported,
                                        // with the domain's reason, targeted at
                                        // encounter:unit:skill.
                                        if (!dom.ValidateFormalSkillReference(sid, out var reason))
                                        {
                                            // 二次兜底：若仍是纯中文名称（常量名），对齐两个 const 名义集合校验
                                            if (!FormalSkillIdsConstNames.Contains(sid.Trim()))
                                            {
                                                issues.Add(new HealthCheckIssue(
                                                    HealthDimension.EncounterSkillsValid,
                                                    "GP_ENCOUNTER_SKILL_INVALID",
                                                    $"玩法 [{gpId}] 敌群 [{encounterRef}] 单位 [{unit.UnitTemplateId}] 技能非法：{reason}",
                                                    $"{encounterRef}:{unit.UnitTemplateId}:{sid}"));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (dom != null)
                    {
                        // An unknown encounter is reported only when a domain exists. With no
                        // domain, non-stub refs pass unchecked.
                        issues.Add(new HealthCheckIssue(
                            HealthDimension.EncounterSkillsValid,
                            "GP_ENCOUNTER_NOT_FOUND",
                            $"玩法 [{gpId}] 引用的敌群 [{encounterRef}] 未在 EncounterConfigDomainV2 中定义。",
                            blockId + ":" + encounterRef));
                    }
                }

                // ==============================================
                // 4. ItemFieldsComplete 字段齐套 & 奖池绑定防绕过铁律
                // ==============================================
                var refIds = StageCardCompiler.ExtractRewardRefsFromBlock(block);
                // A B10 block must either reference a reward table or carry
                // full_round_merit_grant. The mere presence of that param satisfies the rule,
                // whatever its value.
                if (bt == "B10" && refIds.Count == 0 && !block.TryGetParam("full_round_merit_grant", out _))
                {
                    issues.Add(new HealthCheckIssue(
                        HealthDimension.LedgerConnected,
                        "GP_B10_REWARD_REF_MISSING",
                        $"玩法 [{gpId}] B10 奖励积木未绑定任何奖励表或功德发放规则。",
                        blockId));
                }

                // Every reward ref of every block type is resolved against the economy domain.
                // Missing tables are reported per block, and a found table's own problems are
                // reported once per reference, targeted at the table id.
                if (_economyDomain != null)
                {
                    foreach (var rid in refIds)
                    {
                        if (!_economyDomain.TryGetTable(rid, out var table))
                        {
                            issues.Add(new HealthCheckIssue(
                                HealthDimension.ItemFieldsComplete,
                                "GP_REWARD_TABLE_NOT_FOUND",
                                $"玩法 [{gpId}] 引用的奖励表 [{rid}] 未在 EconomyRewardsConfigDomain 中注册。",
                                blockId + ":" + rid));
                        }
                        else
                        {
                            if (string.IsNullOrWhiteSpace(table.SystemDomain))
                            {
                                issues.Add(new HealthCheckIssue(
                                    HealthDimension.LedgerConnected,
                                    "GP_REWARD_TABLE_DOMAIN_MISSING",
                                    $"奖励表 [{rid}] 缺少 SystemDomain，无法关联账本流水。",
                                    rid));
                            }

                            // A table with no double-point isolation section passes; only a
                            // present section that is not compliant is reported.
                            if (table.DoublePointIsolation != null &&
                                !table.DoublePointIsolation.IsCompliantWithIronLaw)
                            {
                                issues.Add(new HealthCheckIssue(
                                    HealthDimension.PoolBindingCompliant,
                                    "GP_REWARD_DOUBLE_POINT_VIOLATION",
                                    $"奖励表 [{rid}] 违反双倍点数隔离铁律。",
                                    rid));
                            }
                        }
                    }
                }
            }
        }

        // 全局玩法旋钮自检
        foreach (var knob in blueprint.Knobs)
        {
            // Both isolation knob keys are matched ignoring case. A knob fails if its default is a
            // false bool or if it is not locked, so a non-bool default with locked set passes.
            if (string.Equals(knob.Key, "double_point_isolation", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(knob.Key, "double_point_merit_isolation", StringComparison.OrdinalIgnoreCase))
            {
                var val = knob.GetClrDefaultValue();
                if ((val is bool bVal && !bVal) || !knob.Locked)
                {
                    issues.Add(new HealthCheckIssue(
                        HealthDimension.PoolBindingCompliant,
                        "GP_KNOB_IRON_LAW_UNLOCKED",
                        $"玩法 [{gpId}] 旋钮 [{knob.Key}] 必须设为 default=true 且 locked=true（双倍点隔离铁律）。",
                        gpId + ":" + knob.Key));
                }
            }
        }

        // 全局高难业务门票/限额校验
        if (isHardcore)
        {
            // A hardcore or raid gameplay needs at least one of these: a positive B2 cost_merit, a
            // positive B2 max_quota, or any B13 block.
            if (!hasMeritConfigured && !hasWeeklyTowerCap && !hasTowerB13)
            {
                issues.Add(new HealthCheckIssue(
                    HealthDimension.PoolBindingCompliant,
                    "GP_HARDCORE_MISSING_MERIT_OR_LOCKOUT",
                    $"高难/团本玩法 [{gpId}] 必须在 B2 配置功德门票消耗(cost_merit > 0)或周期限额锁。",
                    gpId));
            }
        }

        // B10 & B11
        if (hasRewardB10 && !hasDecayB11 && !hasWeeklyTowerCap && !hasTowerB13)
        {
            // Any B10 block needs at least one limiter somewhere in the blueprint: a B11 block, a
            // positive B2 max_quota, or any B13 block. Stage order and placement do not matter.
            issues.Add(new HealthCheckIssue(
                HealthDimension.LockoutConfigured,
                "GP_UNBOUNDED_REWARD_MINT",
                $"玩法 [{gpId}] 存在 B10 发奖积木，但未配置 B11 单日软顶衰减或 B2/B13 周期次数上限（防无限刷钱漏洞拦截）。",
                gpId));
        }

        // The list returned is the same mutable list that the checks above filled.
        return issues;
    }

    /// <summary>
    /// 高层：对接外部须调用的 B16 静态健康校验接口
    /// 禁止高难覆盖：玩法的 Category 若为 "hardcore" 或 "raid"（高难/团本），禁止开启替补扫荡（allow_sweep）
    /// </summary>
    public static IReadOnlyList<HealthCheckIssue> CheckB16StaticHealth(GameplayBlueprint blueprint, GameplayStageDef stage, GameplayBlockDef block)
    {
        // Unlike CheckBlueprintIssues, this method throws on null inputs because it can be called
        // directly.
        ArgumentNullException.ThrowIfNull(blueprint, nameof(blueprint));
        ArgumentNullException.ThrowIfNull(stage, nameof(stage));
        ArgumentNullException.ThrowIfNull(block, nameof(block));

        var issues = new List<HealthCheckIssue>();
        var gpId = string.IsNullOrWhiteSpace(blueprint.GameplayId) ? "<empty_gameplay_id>" : blueprint.GameplayId;
        var blockId = $"{gpId}:{stage.StageId}:B16";

        // A null category becomes empty text and is treated as not hardcore.
        var category = blueprint.Category ?? "";
        bool isHardcore = string.Equals(category, "hardcore", StringComparison.OrdinalIgnoreCase) || 
                          string.Equals(category, "raid", StringComparison.OrdinalIgnoreCase);

        // 探测是否允许走 Sweep 扫荡（缺失时默认 true）
        var allowSweep = block.GetBool("allow_sweep", true);
        
        // 高难分类且允许扫荡（或开关缺失），违反禁入铁律
        if (isHardcore && allowSweep)
        {
            // A missing allow_sweep is read as true, so a hardcore or raid B16 block passes only
            // when it sets allow_sweep to false explicitly.
            issues.Add(new HealthCheckIssue(
                HealthDimension.PoolBindingCompliant,
                "GP_B16_HARDCORE_SWEEP_FORBIDDEN",
                $"玩法 [{gpId}] 属于高难/团本({category})，铁律严禁开启 B16 替补扫荡！",
                blockId));
        }
        // The result holds zero or one issue.
        return issues;
    }

    /// <summary>
    /// Built once when the type is first used. It combines the names of the public static const int
    /// fields on SkillIds, including inherited ones, with a fixed list of extra names. Matching is
    /// ordinal, so case and exact characters must agree after the caller trims the skill id.
    /// </summary>
    private static readonly HashSet<string> FormalSkillIdsConstNames = typeof(BattleProcess.SchemaV4.Skill.SkillIds)
        .GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy)
        .Where(f => f.IsLiteral && !f.IsInitOnly && f.FieldType == typeof(int))
        .Select(f => f.Name)
        .Concat(new[] {
            "三昧真火", "飞砂走石", "龙腾", "二龙戏珠", "紧箍咒",
            "杨柳甘露", "普渡众生", "催眠符", "失心符", "定身符", "五雷咒"
        })
        .ToHashSet(StringComparer.Ordinal);
}
