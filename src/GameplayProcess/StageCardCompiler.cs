/*
 * Builds one display card per blueprint stage by turning each stage's blocks into Chinese summary
 * text, knob capsules and lists of encounter and reward-table references. CompileCards first
 * merges knob defaults with caller overrides through BuildEffectiveKnobMap. It then passes that
 * single map to RenderBlockFragment for every block of every stage. RenderBlockFragment picks its
 * sentence and capsules by block type code and reads numbers through GetKnobDouble, which prefers
 * the knob value over block params. Per-stage results are deduplicated and joined, and every call
 * builds fresh lists, so nothing is shared between calls except the static title table.
 */
using System.Globalization;
using System.Text.Json;
using Lordemex.SharedLogic.ConfigRelease;

namespace Lordemex.SharedLogic.GameplayProcess;

/// <summary>
/// Holds no instance state; the only field is a static read-only lookup, so the instance and static
/// entry points produce the same output.
/// </summary>
public sealed class StageCardCompiler
{
    /// <summary>
    /// Keys are looked up ignoring case, and a type code missing from this table gets a title built
    /// from the code itself in RenderBlockFragment.
    /// </summary>
    private static readonly Dictionary<string, string> BlockDisplayTitles = new(StringComparer.OrdinalIgnoreCase)
    {
        ["B1"] = "B1 准入守门",
        ["B2"] = "B2 门票与限次",
        ["B3"] = "B3 接取与许愿",
        ["B4"] = "B4 动态投放",
        ["B5"] = "B5 目标交互分支",
        ["B6"] = "B6 遭遇战斗",
        ["B7"] = "B7 物资灵兽征集",
        ["B8"] = "B8 环链与天眼定位",
        ["B9"] = "B9 禁传与步数劫镖",
        ["B10"] = "B10 奖励与16格转盘",
        ["B11"] = "B11 软顶分段衰减",
        ["B12"] = "B12 奇遇与求购派生",
        ["B13"] = "B13 爬塔词缀与回退",
        ["B14"] = "B14 限时竞速与刷箱",
        ["B15"] = "B15 第6人救援与重罚",
        ["B16"] = "B16 三星碾压扫荡",
        ["B18"] = "B18 连续波次连战"
    };

    /// <summary>
    /// Instance entry point that forwards unchanged to CompileCards, so both paths produce
    /// identical cards.
    /// </summary>
    public IReadOnlyList<StageCardDto> Compile(
        GameplayBlueprint blueprint,
        IReadOnlyDictionary<string, object>? knobOverrides = null) => CompileCards(blueprint, knobOverrides);

    public static IReadOnlyList<StageCardDto> CompileCards(
        GameplayBlueprint blueprint,
        IReadOnlyDictionary<string, object>? knobOverrides = null)
    {
        // Only the blueprint itself is null-checked; blueprint.Stages is dereferenced directly
        // below.
        ArgumentNullException.ThrowIfNull(blueprint);
        // The effective knob map is built once and reused by every block of every stage, so an
        // override applies to all stages alike.
        var knobs = BuildEffectiveKnobMap(blueprint, knobOverrides);
        // Cards are appended in blueprint stage order, and the list capacity is preset to that
        // count.
        var stages = new List<StageCardDto>(blueprint.Stages.Count);
        for (var i = 0; i < blueprint.Stages.Count; i++)
        {
            var stage = blueprint.Stages[i];
            var blockTitles = new List<string>();
            var summarySentences = new List<string>();
            var capsules = new List<StageKnobCapsuleDto>();
            var encounterRefs = new List<string>();
            var rewardRefs = new List<string>();
            foreach (var block in stage.Blocks)
            {
                var fragment = RenderBlockFragment(blueprint, stage, block, knobs);
                // Titles are not deduplicated, so a stage with two blocks of the same type lists
                // that title twice.
                blockTitles.Add(fragment.BlockTitleZh);
                if (!string.IsNullOrWhiteSpace(fragment.SummarySentenceZh))
                    summarySentences.Add(fragment.SummarySentenceZh.Trim().TrimEnd('。', '；'));
                foreach (var cap in fragment.KnobCapsules)
                {
                    // A capsule is dropped only when both its key (case-insensitive) and its
                    // display text (ordinal) match one already kept, so one knob rendered with two
                    // different texts yields two capsules; the first occurrence wins.
                    if (!capsules.Any(c => string.Equals(c.KnobKey, cap.KnobKey, StringComparison.OrdinalIgnoreCase)
                                           && string.Equals(c.DisplayTextZh, cap.DisplayTextZh, StringComparison.Ordinal)))
                        capsules.Add(cap);
                }

                foreach (var r in fragment.EncounterRefs)
                {
                    // References arrive already trimmed from the extract helpers; blanks are
                    // skipped and the first spelling of a case-insensitive duplicate is kept.
                    if (!string.IsNullOrWhiteSpace(r) && !encounterRefs.Contains(r, StringComparer.OrdinalIgnoreCase))
                        encounterRefs.Add(r);
                }

                foreach (var r in fragment.RewardTableRefs)
                {
                    if (!string.IsNullOrWhiteSpace(r) && !rewardRefs.Contains(r, StringComparer.OrdinalIgnoreCase))
                        rewardRefs.Add(r);
                }
            }

            // A blank title becomes "阶段 n · StageId", and a title already starting with "阶段" is
            // kept as is. Any other title is prefixed, so index 0 with title "Gather" gives "阶段 1
            // · Gather".
            var title = string.IsNullOrWhiteSpace(stage.Title)
                ? $"阶段 {i + 1} · {stage.StageId}"
                : (stage.Title.StartsWith("阶段", StringComparison.Ordinal)
                    ? stage.Title
                    : $"阶段 {i + 1} · {stage.Title}");
            // Sentences are joined with a Chinese semicolon and closed with one full stop; a stage
            // whose blocks gave no sentence gets a generic line built from its title.
            var summary = summarySentences.Count > 0
                ? string.Join("；", summarySentences) + "。"
                : $"执行【{title}】标准积木流水线。";
            // The stage number is 1-based, and Next and LoopUntilRing are copied through without
            // being read here.
            stages.Add(new StageCardDto(
                stage.StageId,
                i + 1,
                title,
                blockTitles,
                summary,
                capsules,
                encounterRefs,
                rewardRefs,
                stage.Next,
                stage.LoopUntilRing));
        }

        return stages;
    }

    /// <summary>Merge blueprint defaults with overrides; aligns alias keys.</summary>
    public static Dictionary<string, object> BuildEffectiveKnobMap(
        GameplayBlueprint blueprint,
        IReadOnlyDictionary<string, object>? knobOverrides = null)
    {
        // Keys ignore case, so an override "Foo" replaces a default "foo" rather than sitting
        // beside it.
        var map = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        // Blueprint defaults go in first; a later knob with the same key overwrites an earlier
        // one, and blank keys are skipped.
        if (blueprint.Knobs is not null)
        {
            foreach (var knob in blueprint.Knobs)
            {
                if (!string.IsNullOrWhiteSpace(knob.Key))
                    map[knob.Key] = knob.GetClrDefaultValue();
            }
        }

        if (knobOverrides is not null)
        {
            foreach (var (key, value) in knobOverrides)
            {
                // A null override value is skipped, which leaves the blueprint default in place
                // instead of erasing it.
                if (!string.IsNullOrWhiteSpace(key) && value is not null)
                    map[key] = value;
            }
        }

        // Aliasing runs after overrides. If the blueprint defines daily_full_reward_cap and the
        // caller overrides only full_reward_cap, both keys exist and stay unequal, and B11 reads
        // daily_full_reward_cap first.
        SyncAlias(map, "daily_full_reward_cap", "full_reward_cap");
        SyncAlias(map, "double_point_isolation", "double_point_merit_isolation");
        return map;
    }

    public static GameplayBlockSummaryFragment RenderBlockFragment(
        GameplayBlueprint blueprint,
        GameplayStageDef stage,
        GameplayBlockDef block,
        IReadOnlyDictionary<string, object> effectiveKnobs)
    {
        // The switch below compares codes case-sensitively, while the title lookup on the next
        // line ignores case.
        var type = block.NormalizedBlockType;
        var titleZh = BlockDisplayTitles.TryGetValue(type, out var t) ? t : type + " 积木";
        // A summary override returns at once with no capsules and uses the override text
        // unchanged. References are still extracted, so the stage's encounter and reward lists
        // include this block.
        if (!string.IsNullOrWhiteSpace(block.SummaryOverrideZh))
        {
            return new GameplayBlockSummaryFragment(
                type,
                titleZh,
                block.SummaryOverrideZh,
                Array.Empty<StageKnobCapsuleDto>(),
                ExtractEncounterRefsFromBlock(block),
                ExtractRewardRefsFromBlock(block));
        }

        var capsules = new List<StageKnobCapsuleDto>();
        var encounters = ExtractEncounterRefsFromBlock(block);
        var rewards = ExtractRewardRefsFromBlock(block);

        string s;
        switch (type)
        {
            case "B1":
            {
                // Each B1 value comes from a block param, with the literal passed as the default;
                // knobs play no part in this case.
                var minLevel = block.GetInt("min_level", 30);
                var maxLevel = block.GetInt("max_level", 175);
                var minParty = block.GetInt("min_party_size", 1);
                var storyGate = block.GetString("required_story_gate", "");
                var cal = block.GetString("calendar_rule", "always");
                // The gate label is empty when no story gate is set, so the sentence simply omits
                // it.
                var gateLabel = string.IsNullOrWhiteSpace(storyGate)
                    ? ""
                    : $"（需通关主线【{storyGate}】）";
                // Only "always", in any case, gives the all-day wording; any other rule name is
                // shown raw.
                var calLabel = string.Equals(cal, "always", StringComparison.OrdinalIgnoreCase)
                    ? "全天开放"
                    : $"按日历【{cal}】开放";
                // The party upper bound of 5 is a literal in the text and is not read from the
                // block.
                s = $"准入等级 {minLevel}~{maxLevel} 级、允许 {minParty}~5 角上阵{gateLabel}（{calLabel}），开环自动锁定队伍均等与固定随机种子";
                break;
            }
            case "B2":
            {
                var meritCost = block.GetInt("cost_merit", 0);
                var silverCost = block.GetInt("cost_silver", 0);
                var deduct = block.GetString("deduct_timing", "on_enter");
                var scope = block.GetString("lockout_scope", "daily");
                var quota = block.GetInt("max_quota", 0);
                // Zero or negative costs on both currencies count as free, so a negative cost
                // never shows up in the text.
                if (meritCost <= 0 && silverCost <= 0)
                {
                    s = "零功德门票准入";
                }
                else
                {
                    // Only "on_win" selects the pay-on-win wording; "on_enter" and any unknown
                    // value give the pay-on-entry wording.
                    var timing = string.Equals(deduct, "on_win", StringComparison.OrdinalIgnoreCase)
                        ? "通关领奖扣"
                        : "入场扣";
                    // With merit 5 and silver 100 the parts join with "+", giving the entry
                    // wording followed by "5点功德(…)+100两银子".
                    List<string> parts = [];
                    if (meritCost > 0)
                        parts.Add($"{meritCost}点功德（🔒联机全员等额扣功德防带老板）");
                    if (silverCost > 0)
                        parts.Add($"{silverCost}两银子");
                    s = $"{timing} {string.Join("+", parts)}";
                }

                // The quota suffix is appended in both the free and the paid branch, and the scope
                // string is shown raw.
                if (quota > 0)
                    s += $"（{scope} 限额 {quota} 次）";
                break;
            }
            case "B3":
            {
                // Each field falls back from the entry NPC's name to its numeric id and then to a
                // literal. The menu text prefers the NPC's value over the block param.
                var scene = blueprint.EntryNpc?.SceneName ?? $"场景{blueprint.EntryNpc?.SceneId ?? 1122}";
                var npc = blueprint.EntryNpc?.NpcName ?? $"NPC#{blueprint.EntryNpc?.NpcId ?? 1}";
                var menu = blueprint.EntryNpc?.MenuText ?? block.GetString("menu_text", "接取任务");
                var wishSlots = block.GetStringList("wish_pool_slots");
                var urgentTop = block.GetInt("daily_urgent_top_n", 0);
                s = $"在【{scene}·{npc}】点击「{menu}」领命";
                // Wish slots are joined with "/" and the clause is added only when at least one
                // slot is listed.
                if (wishSlots.Count > 0)
                    s += "并锁定心仪许愿部位（" + string.Join("/", wishSlots) + "）";
                if (urgentTop > 0)
                    s += "，钦点急催差事享额外银两加成";
                break;
            }
            case "B4":
            {
                var scenes = block.GetIntList("candidate_scenes");
                // An explicit candidate_scenes list wins, and its length is the count; otherwise
                // candidate_scene_count is used with 24 as the default.
                var count = scenes.Count > 0 ? scenes.Count : block.GetInt("candidate_scene_count", 24);
                var vis = block.GetString("visibility_scope", "account_private");
                // "public" is tested before "instance", so a value containing both gets the public
                // label; anything else gets the account-private label.
                var visZh = vis.Contains("public", StringComparison.OrdinalIgnoreCase)
                    ? "全服公共"
                    : vis.Contains("instance", StringComparison.OrdinalIgnoreCase) ? "副本位面" : "账号私有";
                // The ghost_king_prob knob wins, then boss_spawn_prob, then 0.1667.
                var prob = GetKnobDouble(effectiveKnobs, "ghost_king_prob", GetKnobDouble(effectiveKnobs, "boss_spawn_prob", 0.1667));
                // This branch is chosen when either probability knob exists or the gameplay id
                // contains "zhuagui"; otherwise the generic target-spawn sentence is used.
                var isZhuagui = effectiveKnobs.ContainsKey("ghost_king_prob") ||
                                effectiveKnobs.ContainsKey("boss_spawn_prob") ||
                                blueprint.GameplayId.Contains("zhuagui", StringComparison.OrdinalIgnoreCase);
                if (isZhuagui)
                {
                    // With 0.1667 the "0.#" format gives "16.7%", and the complement gives
                    // "83.3%".
                    var pct = $"{prob * 100d:0.#}%";
                    var pctEnemy = $"{(1d - prob) * 100d:0.#}%";
                    capsules.Add(new StageKnobCapsuleDto("ghost_king_prob", $"{pct} 鬼王", pct, false, "%"));
                    s = $"在 {count} 张野外与城镇图投放 1 只{visZh}明雷鬼（`{pctEnemy} 常规五鬼` / **`[{pct} 鬼王]`**）";
                }
                else
                {
                    var cr = block.GetIntList("count_range");
                    // [2,4] renders "2~4 只", and [3,3] or [3] renders "3 只". An empty range
                    // renders "1 只".
                    var span = cr.Count >= 2 && cr[0] != cr[1] ? $"{cr[0]}~{cr[1]} 只" : $"{(cr.Count>0?cr[0]:1)} 只";
                    s = $"在 {count} 张候选图按固定种子投放 {span}{visZh}目标实体";
                }

                break;
            }
            case "B5":
            {
                var readBar = block.GetInt("read_bar_sec", 0);
                var branchNames = ExtractBranchNames(block);
                // A bribe_skip branch takes priority over a read bar; the plain dialogue wording
                // applies only when neither is present.
                if (branchNames.Contains("bribe_skip", StringComparer.OrdinalIgnoreCase))
                {
                    s = "点击目标可选择【死战到底】或【破财免灾】（经统一经济账本扣银两直接推进）";
                }
                else if (readBar > 0)
                {
                    s = $"点击目标完成 {readBar} 秒可打断读条后切入战斗";
                }
                else
                {
                    s = "点击目标明雷对话切入权威战斗";
                }

                break;
            }
            case "B6":
            {
                // Only the exact strings "scene_tier" and "fixed_milestone" get their own labels;
                // any other mode, including the default, gets the team-average label.
                var scaling = block.GetString("level_scaling_mode", "team_avg");
                var scaleMinions = block.GetBool("scale_minions_by_party_size", true);
                var monsterScale = GetKnobDouble(effectiveKnobs, "monster_stat_scale", 1d);
                var modeZh = scaling switch
                {
                    "scene_tier" => "随场景等级段自适应",
                    "fixed_milestone" => "固定等级水闸考官",
                    _ => "随队均等级动态缩放"
                };
                s = $"拉起权威战斗（{modeZh}" + (scaleMinions ? "，副怪数量随上阵人数缩放" : "") + "）";
                // The strength capsule appears only when the knob is present and differs from 1 by
                // more than 0.0001; 1.25 renders "1.25x".
                if (effectiveKnobs.ContainsKey("monster_stat_scale") && Math.Abs(monsterScale - 1d) > 0.0001)
                {
                    var pct = $"{monsterScale:0.00}x";
                    capsules.Add(new StageKnobCapsuleDto("monster_stat_scale", $"怪物强度 {pct}", pct, false, "倍"));
                    s += $"，当前强度倍率 **`[{pct}]`**";
                }

                // Either the hook param's mere presence or a positive block probability triggers
                // this clause. The value then prefers the knob over the block param, with 0.05 as
                // the last default, and 0.05 renders "5.0%".
                if (block.TryGetParam("special_spawn_hook", out _) || block.GetDouble("protected_child_prob", 0) > 0)
                {
                    var prot = GetKnobDouble(effectiveKnobs, "protected_child_prob", block.GetDouble("protected_child_prob", 0.05));
                    var pctP = $"{prot * 100d:0.0}%";
                    capsules.Add(new StageKnobCapsuleDto("protected_child_prob", $"{pctP} 幼童保护", pctP, false, "%"));
                    s += $"，含 **`[{pctP} 被胁迫幼童]`** 留活口自动判胜机制";
                }

                break;
            }
            case "B7":
            {
                // The knob wins over the block param, and Math.Round rounds halves to even, so a
                // knob of 2.5 gives 2 battles and 3.5 gives 4.
                var pityBattles = (int)Math.Round(GetKnobDouble(effectiveKnobs, "legend_pity_battles", block.GetInt("legend_pity_battles", 3)));
                var ambush = (int)Math.Round(GetKnobDouble(effectiveKnobs, "legend_ambush_merit_cost", block.GetInt("legend_ambush_merit_cost", 2)));
                var allowAmbush = block.GetBool("allow_legend_ambush", true);
                capsules.Add(new StageKnobCapsuleDto("legend_pity_battles", $"传说 {pityBattles} 场保底", $"{pityBattles}场", false, "场"));
                // This locked capsule is added for every B7 block with its flag set to true,
                // whatever the block params say.
                capsules.Add(new StageKnobCapsuleDto("prevent_gem_lock_swallow", "🔒严禁误吞镶嵌宝石/特技上锁装", "已锁死", true));
                s = $"按等级段定向征集 60~80 环装、烹饪 40% 废菜、牡丹暗器、低级废兽决或指定野生宠（**`[🔒严禁误吞镶嵌宝石/特技上锁装]`**）"
                    + (allowAmbush ? $"；缺货可耗 {ambush} 点功德开启 15 分钟专属传说救急暗雷（**`[传说 {pityBattles} 场保底必掉]`**）" : "")
                    + "，经统一账本原子销毁记入回笼账";
                break;
            }
            case "B8":
            {
                var concentrated = block.GetBool("concentrated_mode", false);
                var remoteSettle = block.GetBool("remote_final_settle", false);
                // Concentrated mode prefers concentrated_rings_per_round, then rings_per_round,
                // then the stage's LoopUntilRing, then 5; normal mode uses rings_per_round,
                // LoopUntilRing, then 10.
                var ringsPerRound = concentrated
                    ? block.GetInt("concentrated_rings_per_round", block.GetInt("rings_per_round", stage.LoopUntilRing ?? 5))
                    : block.GetInt("rings_per_round", stage.LoopUntilRing ?? 10);
                var jitter = block.GetInt("coord_fuzz_radius", 50);
                // Unless set explicitly, concentrated mode scales the reward as 10 / rings, so 5
                // rings give ×2 and 3 rings give 3.33. Math.Max keeps a zero or negative ring
                // count from dividing by zero.
                var rewardMult = block.GetDouble(
                    "concentrated_reward_multiplier",
                    concentrated ? 10d / Math.Max(1, ringsPerRound) : 1d);
                if (concentrated)
                {
                    capsules.Add(new StageKnobCapsuleDto(
                        "concentrated_mode",
                        $"浓缩 {ringsPerRound} 环(×{rewardMult:0.##}倍)",
                        $"{ringsPerRound}环",
                        false,
                        "环"));
                }

                // The remote-settle capsule is independent of concentrated mode and also extends
                // either sentence with its own clause.
                if (remoteSettle)
                    capsules.Add(new StageKnobCapsuleDto("remote_final_settle", "野外原地16格转盘+远程续接", "已开启"));
                s = concentrated
                    ? $"【单机浓缩】每轮 **`[{ringsPerRound} 环]`**（单环收益 **`[×{rewardMult:0.##} 倍]`**），入环即于目标图透出精准阴气坐标 `(X,Y)`" +
                      (remoteSettle ? "；满环击败后直接在野外原地开启 16 格手动转盘并支持远程传音续接下一轮" : "")
                    : $"追踪栏实时推进 `1..{ringsPerRound}` 环进度，初始提供 `±{jitter}` 模糊坐标寻路并支持【天眼通符】一键揭示精确坐标 `(X,Y)`" +
                      (remoteSettle ? "，满环支持野外原地转盘结案" : "");
                break;
            }
            case "B9":
            {
                // Listed values win over knobs, and only the first two entries are used; [150]
                // gives min 150 and takes max from the knob, 280 by default.
                var step = block.GetIntList("step_interval_range");
                var min = step.Count > 0 ? step[0] : (int)Math.Round(GetKnobDouble(effectiveKnobs, "ambush_min_steps", 180d));
                var max = step.Count > 1 ? step[1] : (int)Math.Round(GetKnobDouble(effectiveKnobs, "ambush_max_steps", 280d));
                // Both counts prefer the knob, fall back to the block param, and are rounded
                // half-to-even.
                var attacks = (int)Math.Round(GetKnobDouble(effectiveKnobs, "max_ambushes_per_run", block.GetInt("max_ambushes_per_run", 4)));
                var penalty = (int)Math.Round(GetKnobDouble(effectiveKnobs, "abandon_merit_penalty", block.GetInt("abandon_merit_penalty", 1)));
                capsules.Add(new StageKnobCapsuleDto("step_interval_range", $"每 {min}~{max} 步劫镖", $"{min}~{max}步", false, "步"));
                capsules.Add(new StageKnobCapsuleDto("max_ambushes_per_run", $"单趟最多 {attacks} 劫", $"{attacks}劫", false, "劫"));
                s = $"全程挂载禁传送/禁飞行符护航令牌，徒步每 **`[{min}~{max} 步]`** 强制切入不可逃跑劫镖暗雷战（**`[单趟最多 {attacks} 劫]`**）；交镖或主动放弃（扣 {penalty} 点功德）时 100% 自动卸载禁传状态";
                break;
            }
            case "B11":
            {
                // The cap is looked up in the order daily_full_reward_cap knob, full_reward_cap
                // knob, block full_reward_cap, then 30.
                var full = (int)Math.Round(GetKnobDouble(
                    effectiveKnobs,
                    "daily_full_reward_cap",
                    GetKnobDouble(effectiveKnobs, "full_reward_cap", block.GetInt("full_reward_cap", 30))));
                // The block key is half_reward_cap, not the knob name. A half cap not above the
                // full cap is reset to twice the full cap, so full 30 with half 20 becomes 60.
                var half = (int)Math.Round(GetKnobDouble(effectiveKnobs, "daily_half_reward_cap", block.GetInt("half_reward_cap", full * 2)));
                if (half <= full) half = full * 2;
                // The capsule key follows whichever cap alias the blueprint itself declares,
                // preferring the daily_ name; when neither is declared it defaults to daily_.
                var fullKey = blueprint.Knobs.Any(k => string.Equals(k.Key, "daily_full_reward_cap", StringComparison.OrdinalIgnoreCase))
                    ? "daily_full_reward_cap"
                    : blueprint.Knobs.Any(k => string.Equals(k.Key, "full_reward_cap", StringComparison.OrdinalIgnoreCase))
                        ? "full_reward_cap"
                        : "daily_full_reward_cap";
                var isoKey = blueprint.Knobs.Any(k => string.Equals(k.Key, "double_point_isolation", StringComparison.OrdinalIgnoreCase))
                    ? "double_point_isolation"
                    : "double_point_merit_isolation";
                capsules.Add(new StageKnobCapsuleDto(fullKey, $"前 {full} 只 100% 全额", $"{full}只", false, "只"));
                // The half-cap capsule appears only when the blueprint declares that knob; an
                // override alone does not add it.
                if (blueprint.Knobs.Any(k => string.Equals(k.Key, "daily_half_reward_cap", StringComparison.OrdinalIgnoreCase)))
                    capsules.Add(new StageKnobCapsuleDto("daily_half_reward_cap", $"{full + 1}~{half} 只银两 50%", $"{half}只", false, "只"));
                capsules.Add(new StageKnobCapsuleDto(isoKey, "🔒双倍点隔离功德与稀有掉率", "已锁死", true));
                // With full 30 and half 60 the tiers read 1–30 full reward, 31–60 half silver, and
                // 61 onward reduced experience.
                s = $"按今日已完成次数阶梯防刷：**`[前 {full} 只 100% 全额]`** → **`[{full + 1}~{half} 只银两 50%]`** → `{half + 1} 只起仅 25% 经验`（**`[🔒双倍点不乘银两与功德]`**）";
                break;
            }
            case "B10":
            {
                // The knob name full_round_merit differs from the block key
                // full_round_merit_grant, and 15 is the final default.
                var merit = (int)Math.Round(GetKnobDouble(effectiveKnobs, "full_round_merit", block.GetInt("full_round_merit_grant", 15)));
                var silverMult = GetKnobDouble(effectiveKnobs, "silver_base_mult", 1d);
                // Both capsules depend on the knob being declared in the blueprint, not on it
                // appearing in the effective map.
                if (blueprint.Knobs.Any(k => string.Equals(k.Key, "full_round_merit", StringComparison.OrdinalIgnoreCase)))
                    capsules.Add(new StageKnobCapsuleDto("full_round_merit", $"满轮功德 +{merit}", $"{merit}点", false, "点"));
                if (blueprint.Knobs.Any(k => string.Equals(k.Key, "silver_base_mult", StringComparison.OrdinalIgnoreCase)))
                    capsules.Add(new StageKnobCapsuleDto("silver_base_mult", $"银两倍率 {silverMult:0.00}x", $"{silverMult:0.00}x", false, "倍"));
                s = $"按队均等级与 1..10 环递增发放银两、储备金、经验与 60~80 环装/指南书/牡丹暗器；击败鬼王当场加开 16 格高级转盘，满 10 环必得 **`[满轮功德 +{merit}]`** 并开启满环 16 格大转盘";
                break;
            }
            case "B12":
            {
                // B12 reads only block params, so knob overrides cannot change these
                // probabilities.
                var chest = block.GetDouble("chest_spawn_prob", 0.25);
                var merchant = block.GetDouble("merchant_spawn_prob", 0.20);
                // Integer division truncates to whole minutes with a floor of 1, so 1800 s gives
                // 30 and 30 s gives 1.
                var ttlMin = Math.Max(1, block.GetInt("ttl_seconds", 1800) / 60);
                s = $"满轮结算后有 {chest * 100d:0.#}% 概率刷出【天降宝箱】、{merchant * 100d:0.#}% 概率派生限时 {ttlMin} 分钟【江湖奇遇求购伪玩家 NPC】";
                break;
            }
            case "B13":
            {
                var mode = block.GetString("tower_mode", "monthly_30");
                // With no max_floor param, a mode containing "100" gets 100 floors and any other
                // mode gets 30, so the default monthly_30 gives 30.
                var maxFloor = block.GetInt("max_floor", mode.Contains("100", StringComparison.Ordinal) ? 100 : 30);
                var eliteStep = (int)Math.Round(GetKnobDouble(effectiveKnobs, "elite_floor_step", block.GetInt("elite_floor_step", 5)));
                var rollback = (int)Math.Round(GetKnobDouble(effectiveKnobs, "daily_rollback_floors", block.GetInt("daily_rollback_floors", 10)));
                capsules.Add(new StageKnobCapsuleDto("elite_floor_step", $"逢 {eliteStep} 层残血集火 AI", $"逢{eliteStep}层", false, "层"));
                // Modes compare ignoring case, and any unrecognised mode falls through to the
                // last, monthly-style sentence.
                if (string.Equals(mode, "abyss_100_rollback", StringComparison.OrdinalIgnoreCase))
                {
                    capsules.Add(new StageKnobCapsuleDto("daily_rollback_floors", $"每日回退 {rollback} 层复刷", $"{rollback}层", false, "层"));
                    capsules.Add(new StageKnobCapsuleDto("weekly_xianyu_pool_cap", "🔒周结流通仙玉受周池上限保护", "已锁死", true));
                    s = $"1~{maxFloor} 层地宫推进（**`[每日允许回退 {rollback} 层复刷材料]`**，逢 {eliteStep} 层切换 `focus_low_hp` 集火 AI，每周一按最高层评级发流通仙玉且 **`[🔒受周定额水闸上限保护]`**）";
                }
                else if (string.Equals(mode, "per_life_milestone", StringComparison.OrdinalIgnoreCase))
                    s = $"1~{maxFloor} 关每世首通唯一锁挑战（**`[逢 {eliteStep} 关激活 focus_low_hp 集火 AI]`**，订阅 500h 转世轮回事件自动重置首通奖池）";
                else if (string.Equals(mode, "endless_wave_score", StringComparison.OrdinalIgnoreCase))
                    s = $"无限轮回波次积分闯关（**`[逢 {eliteStep} 波切换 focus_low_hp 集火 AI]`**，按累计积分档位兑奖）";
                else
                    s = $"1~{maxFloor} 层自然月首通防重位图推进，**`[逢 {eliteStep} 层开启 focus_low_hp 残血集火 AI]`**";
                break;
            }
            case "B14":
            {
                var duration = (int)Math.Round(GetKnobDouble(effectiveKnobs, "duration_sec", block.GetInt("duration_sec", 1800)));
                var chestRounds = (int)Math.Round(GetKnobDouble(effectiveKnobs, "wave_chest_rounds", block.GetInt("wave_chest_rounds", 10)));
                var chestInterval = (int)Math.Round(GetKnobDouble(effectiveKnobs, "wave_chest_interval_sec", block.GetInt("wave_chest_interval_sec", 60)));
                // The assist rate is already a percentage number (35 renders "35%"), unlike the
                // ratios in B15 and B16, which are multiplied by 100.
                var assist = GetKnobDouble(effectiveKnobs, "solo_guild_ai_assist_rate", block.GetDouble("solo_guild_ai_assist_rate", 35d));
                capsules.Add(new StageKnobCapsuleDto("solo_guild_ai_assist_rate", $"单机帮众助战 +{assist:0.#}%", $"{assist:0.#}%", false, "%"));
                capsules.Add(new StageKnobCapsuleDto("wave_chest_rounds", $"连续 {chestRounds} 轮 × {chestInterval} 秒刷箱", $"{chestRounds}轮", false, "轮"));
                // The duration is shown in whole minutes, at least 1, so 1800 s renders 30.
                s = $"开启 {Math.Max(1, duration / 60)} 分钟限时竞速与两阶段状态机：阶段 1 破迷宫之主享 **`[单机帮众助战 +{assist:0.#}%]`** 协同涨完成度 → 阶段 2 清风密林 **`[连续 {chestRounds} 轮 × {chestInterval} 秒]`** 刷秘宝箱（倒计时归零自动清理回收全部波次箱）";
                break;
            }
            case "B15":
            {
                // The threshold level is never below 30, even if the block asks for a lower one.
                var above = Math.Max(30, block.GetInt("enable_wipe_penalty_above_lv", 30));
                var loss = GetKnobDouble(effectiveKnobs, "wipe_durability_loss_ratio", block.GetDouble("wipe_durability_loss_ratio", 0.03));
                var sixth = GetKnobDouble(effectiveKnobs, "sixth_man_stat_scale", block.GetDouble("sixth_man_stat_scale", 0.92));
                // Both values are ratios multiplied by 100, so 0.92 renders "92%" and 0.03 renders
                // "3%".
                capsules.Add(new StageKnobCapsuleDto("sixth_man_stat_scale", $"第6人豪杰属性 {sixth * 100d:0.#}%", $"{sixth * 100d:0.#}%", false, "%"));
                capsules.Add(new StageKnobCapsuleDto("wipe_durability_loss_ratio", $"团灭扣穿戴耐久 {loss * 100d:0.#}%", $"{loss * 100d:0.#}%", false, "%"));
                // The capsule key stays fixed while its label shows the clamped threshold.
                capsules.Add(new StageKnobCapsuleDto("beginner_wipe_exempt_under_30", $"🔒<{above}级新手团灭绝对豁免", "已锁死", true));
                s = $"战前支持挂载商会【第6人豪杰援护契约】（**`[属性折算 {sixth * 100d:0.#}%]`**，危急回合替身免死救场并核销一次性契约）；无契约且 ≥{above} 级团灭扣经验、银两与 **`[穿戴装备 {loss * 100d:0.#}% 耐久]`**（绝不销毁装备本体，**`[🔒<{above}级新手绝对豁免]`**）";
                break;
            }
            case "B16":
            {
                // Turns are rounded half-to-even; the dispatch ratio is a fraction, so 0.9 renders
                // "90%".
                var turns = (int)Math.Round(GetKnobDouble(effectiveKnobs, "crush_max_turns", block.GetInt("crush_max_turns", 3)));
                var dr = GetKnobDouble(effectiveKnobs, "dispatch_reward_ratio", block.GetDouble("dispatch_reward_ratio", 0.9));
                capsules.Add(new StageKnobCapsuleDto("crush_max_turns", $"≤{turns} 回合三星碾压", $"{turns}回合", false, "回合"));
                capsules.Add(new StageKnobCapsuleDto("dispatch_reward_ratio", $"替补派遣收益 {dr * 100d:0.#}%", $"{dr * 100d:0.#}%", false, "%"));
                capsules.Add(new StageKnobCapsuleDto("hardcore_forbid_sweep", "🔒高难挑战严禁扫荡", "已锁死", true));
                s = $"主力队 **`[≤{turns} 回合]`** 通关点亮三星碾压徽章后，开放未上阵替补伙伴消耗外派巡查签减负扫荡（**`[收益折算 {dr * 100d:0.#}%]`** 并附赠专属办差札记，严格过 B11 今日衰减，**`[🔒高难与团本严禁扫荡]`**）";
                break;
            }
            case "B18":
            {
                // Waves and rounds are clamped to at least 1, and the heal ratio to the range 0–1,
                // so a knob of 1.5 renders "100%".
                var maxWaves = Math.Max(1, (int)Math.Round(GetKnobDouble(effectiveKnobs, "max_waves", block.GetInt("max_waves", 5))));
                var maxRounds = Math.Max(1, (int)Math.Round(GetKnobDouble(effectiveKnobs, "max_total_rounds", block.GetInt("max_total_rounds", 30))));
                var heal = Math.Clamp(GetKnobDouble(effectiveKnobs, "wave_heal_ratio", block.GetDouble("wave_heal_ratio", 0.10)), 0d, 1d);
                var safe = block.GetBool("safe_wipe_settle", true);
                capsules.Add(new StageKnobCapsuleDto("max_waves", $"连续 {maxWaves} 波", $"{maxWaves}波", false, "波"));
                capsules.Add(new StageKnobCapsuleDto("max_total_rounds", $"总上限 {maxRounds} 回合", $"{maxRounds}回合", false, "回合"));
                capsules.Add(new StageKnobCapsuleDto("wave_heal_ratio", $"波间回复 {heal * 100d:0.#}%", $"{heal * 100d:0.#}%", false, "%"));
                // safe_wipe_settle chooses between the tiered wipe-reward clause and the plain
                // win/loss clause.
                s = $"清完当前波不退场，保留全队愤怒/Buff/血蓝并为存活我方回复 **`[{heal * 100d:0.#}% 气血魔法]`** 后连续刷出下波递增敌群（共 **`[{maxWaves} 波]`**、总上限 **`[{maxRounds} 回合]`**，{(safe ? "支持团灭免死惩罚并按已清波数发放青铜/白银/赤金/天师秘藏梯度奖励与16格转盘" : "按正常胜负结算")}）";
                break;
            }
            default:
                // Unknown types, and known titles without a case such as codes differing only in
                // case, get a generic sentence built from the title.
                s = "执行 " + titleZh + " 标准装配逻辑";
                break;
        }

        // The capsule list may be empty, and CompileCards then adds nothing from this block.
        return new GameplayBlockSummaryFragment(type, titleZh, s, capsules, encounters, rewards);
    }

    /// <summary>
    /// Collects ids in a fixed order: single-string params, then the four list params, then
    /// archetype_weights entries, then encounter_map values. Each id is trimmed, blanks are
    /// skipped, and case-insensitive duplicates keep the first spelling.
    /// </summary>
    public static IReadOnlyList<string> ExtractEncounterRefsFromBlock(GameplayBlockDef block)
    {
        List<string> list = [];
        void Add(string? id)
        {
            if (!string.IsNullOrWhiteSpace(id) && !list.Contains(id.Trim(), StringComparer.OrdinalIgnoreCase))
                list.Add(id.Trim());
        }

        Add(block.GetString("encounter_id"));
        Add(block.GetString("encounter_selector"));
        Add(block.GetString("ambush_encounter_id"));
        foreach (var e in block.GetStringList("encounter_refs"))
            Add(e);
        foreach (var e in block.GetStringList("encounter_ids"))
            Add(e);
        foreach (var e in block.GetStringList("wave_encounters"))
            Add(e);
        foreach (var e in block.GetStringList("wave_encounter_ids"))
            Add(e);
        // Only an array of objects with a string encounter_id contributes here; any other shape is
        // silently ignored.
        if (block.TryGetParam("archetype_weights", out var arch))
        {
            if (arch.ValueKind == JsonValueKind.Array)
            {
                foreach (var item in arch.EnumerateArray())
                {
                    if (item.ValueKind == JsonValueKind.Object &&
                        item.TryGetProperty("encounter_id", out var rec) &&
                        rec.ValueKind == JsonValueKind.String)
                        Add(rec.GetString());
                }
            }
        }

        // The map's string values are taken as ids and its property names are ignored.
        if (block.TryGetParam("encounter_map", out var map) && map.ValueKind == JsonValueKind.Object)
        {
            foreach (var prop in map.EnumerateObject())
            {
                if (prop.Value.ValueKind == JsonValueKind.String)
                    Add(prop.Value.GetString());
            }
        }

        return list;
    }

    /// <summary>
    /// Uses the same trimming and case-insensitive dedupe as the encounter extractor, over the
    /// seven single-id params first, then the reward_table_refs list, then bonus_wheel16_on_tag.
    /// </summary>
    public static IReadOnlyList<string> ExtractRewardRefsFromBlock(GameplayBlockDef block)
    {
        List<string> list = [];
        void Add(string? id)
        {
            if (!string.IsNullOrWhiteSpace(id) && !list.Contains(id.Trim(), StringComparer.OrdinalIgnoreCase))
                list.Add(id.Trim());
        }

        Add(block.GetString("reward_table_id"));
        Add(block.GetString("drop_table_id"));
        Add(block.GetString("base_formula_id"));
        Add(block.GetString("wheel16_table_id"));
        Add(block.GetString("bonus_wheel16_table_id"));
        Add(block.GetString("ghost_king_wheel16_table_id"));
        Add(block.GetString("chest_reward_table_id"));
        foreach (var e in block.GetStringList("reward_table_refs"))
            Add(e);
        if (block.TryGetParam("bonus_wheel16_on_tag", out var tagMap))
        {
            // A string form must contain a colon, and the text after the last colon is taken, so
            // "tag:tbl" gives "tbl" and "a:b:c" gives "c". "a:" yields an empty id that Add skips.
            if (tagMap.ValueKind == JsonValueKind.String)
            {
                var str = tagMap.GetString();
                if (!string.IsNullOrWhiteSpace(str) && str.Contains(':', StringComparison.Ordinal))
                    Add(str.Split(':').Last());
            }
            else if (tagMap.ValueKind == JsonValueKind.Object)
            {
                // An object form contributes each string value, as in encounter_map.
                foreach (var prop in tagMap.EnumerateObject())
                {
                    if (prop.Value.ValueKind == JsonValueKind.String)
                        Add(prop.Value.GetString());
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Returns trimmed names in order without deduplication; a missing or non-array "branches"
    /// param gives an empty list.
    /// </summary>
    private static IReadOnlyList<string> ExtractBranchNames(GameplayBlockDef block)
    {
        List<string> names = [];
        if (!block.TryGetParam("branches", out var arr) || arr.ValueKind != JsonValueKind.Array)
            return names;
        foreach (var item in arr.EnumerateArray())
        {
            if (item.ValueKind == JsonValueKind.String)
            {
                var s = item.GetString();
                if (!string.IsNullOrWhiteSpace(s)) names.Add(s.Trim());
            }
            else if (item.ValueKind == JsonValueKind.Object)
            {
                // One object can contribute up to four names, one for each of these properties
                // that holds a non-blank string.
                foreach (var key in new[] { "key", "branch_key", "action", "type" })
                {
                    if (item.TryGetProperty(key, out var value) && value.ValueKind == JsonValueKind.String)
                    {
                        var s = value.GetString();
                        if (!string.IsNullOrWhiteSpace(s)) names.Add(s.Trim());
                    }
                }
            }
        }

        return names;
    }

    /// <summary>
    /// Converts the common CLR numeric types and JSON numbers to double. A JSON string element is
    /// not parsed and falls back, while a plain string is parsed with NumberStyles.Any and the
    /// invariant culture, so "1,000" gives 1000. Booleans and other types also fall back.
    /// </summary>
    private static double GetKnobDouble(IReadOnlyDictionary<string, object>? dict, string key, double fallback)
    {
        if (dict is null || !dict.TryGetValue(key, out var o) || o is null) return fallback;
        return o switch
        {
            double d => d,
            float f => f,
            int i => i,
            long l => l,
            decimal dec => (double)dec,
            JsonElement je when je.ValueKind == JsonValueKind.Number => je.GetDouble(),
            string st when double.TryParse(st, NumberStyles.Any, CultureInfo.InvariantCulture, out var parsed) => parsed,
            _ => fallback
        };
    }

    /// <summary>
    /// Copies a value to the missing alias only when exactly one of the two keys holds a non-null
    /// value; when both are set they are left as they are, even if they differ.
    /// </summary>
    private static void SyncAlias(Dictionary<string, object> map, string k1, string k2)
    {
        var h1 = map.TryGetValue(k1, out var v1) && v1 is not null;
        var h2 = map.TryGetValue(k2, out var v2) && v2 is not null;
        if (h1 && !h2) map[k2] = v1!;
        else if (h2 && !h1) map[k1] = v2!;
    }
}
