/*
 * Holds the JSON-bound settings for a reincarnation manifest and a twelve-ring star catalog, plus
 * the static rules that read them. ComputeDiminishingBonusRatio derives a per-life stat bonus:
 * zero for the first three lives, then the manifest curve or a built-in ladder, always clamped to
 * a cap of at most 0.05. The two validators collect every problem as a message instead of
 * throwing. The async loaders find a data directory, read fixed file names, and pass each raw file
 * to a domain's ApplyHotReloadAsync. They skip missing files and throw when an apply fails.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.QuestProcess;
using Lordemex.SharedLogic.WorldProcess;

namespace Lordemex.SharedLogic.ProgressionProcess;

/// <summary>
/// 轮回重置（绝对铁律）：转生函数禁令与微幅加成衰减清算的共享公约 + 22 子节点配置域。
/// 配置权威 JSON（严禁 C# 硬编码）：data/json/progression/reincarnation_manifest.json（轮回总表）。
/// </summary>
public sealed class ReincarnationManifestCatalog
{
    /// <summary>
    /// These defaults stay in place when the JSON omits the property, because System.Text.Json only
    /// sets the properties it finds.
    /// </summary>
    [JsonPropertyName("schema_version")] public string SchemaVersion { get; set; } = "1.0.0";
    [JsonPropertyName("domain")] public string Domain { get; set; } = "progression";
    [JsonPropertyName("manifest_id")] public string ManifestId { get; set; } = "reincarnation_manifest_v1";
    /// <summary>绝对铁律：锁死为 true 即严禁任何强制赛季清档。</summary>
    [JsonPropertyName("forbid_forced_seasonal_wipe")] public bool ForbidForcedSeasonalWipe { get; set; } = true;
    [JsonPropertyName("min_reincarnation_level")] public int MinReincarnationLevel { get; set; } = 70;
    [JsonPropertyName("recommended_cap_level")] public int RecommendedCapLevel { get; set; } = 175;
    [JsonPropertyName("target_full_atlas_cycles")] public int TargetFullAtlasCycles { get; set; } = 3;
    /// <summary>
    /// This default is the only value ValidateReincarnationManifest accepts, so a manifest that
    /// omits the field passes that check.
    /// </summary>
    [JsonPropertyName("starter_protagonist_role_id")] public string StarterProtagonistRoleId { get; set; } = "xiaoyaosheng";
    [JsonPropertyName("starter_sect_id")] public string StarterSectId { get; set; } = "da_tang_guan_fu";
    [JsonPropertyName("starter_spawn_scene_id")] public int StarterSpawnSceneId { get; set; } = 1501;
    /// <summary>
    /// Validation requires exactly 1 here. Any other reset level produces an error.
    /// </summary>
    [JsonPropertyName("starter_level_after_reset")] public int StarterLevelAfterReset { get; set; } = 1;
    /// <summary>
    /// This starts as an empty list, so a manifest without the key yields an empty list rather than
    /// null.
    /// </summary>
    [JsonPropertyName("settlement_npc_ids")] public List<string> SettlementNpcIds { get; set; } = new();
    /// <summary>前3世微幅加成硬上限：+5%（0.05，严禁突破）。</summary>
    [JsonPropertyName("hard_cap_bonus_ratio")] public double HardCapBonusRatio { get; set; } = 0.05;
    /// <summary>轮回次数收益递减曲线（逐世强行衰减，验收：第一世激活30% / 前3世cap / 第4世0 / ≤5%）。</summary>
    [JsonPropertyName("bonus_curve_by_reincarnation_index")] public List<ReincarnationBonusCurveEntry> BonusCurveByReincarnationIndex { get; set; } = new();
    /// <summary>
    /// All three rule lists must be non-empty for validation to pass. Only their counts are
    /// checked, not the Category strings inside them.
    /// </summary>
    [JsonPropertyName("keep_rules")] public List<ReincarnationLiquidationRuleEntry> KeepRules { get; set; } = new();
    [JsonPropertyName("convert_rules")] public List<ReincarnationLiquidationRuleEntry> ConvertRules { get; set; } = new();
    [JsonPropertyName("reset_rules")] public List<ReincarnationLiquidationRuleEntry> ResetRules { get; set; } = new();
}

/// <summary>
/// One row of the bonus curve. ComputeDiminishingBonusRatio looks a row up by ReincarnationIndex,
/// and it reuses the highest-index row for every later life.
/// </summary>
public sealed class ReincarnationBonusCurveEntry
{
    /// <summary>1-based 轮回世数（=已完成次数+1）。</summary>
    [JsonPropertyName("reincarnation_index")] public int ReincarnationIndex { get; set; }
    [JsonPropertyName("completed_reincarnations")] public int CompletedReincarnations { get; set; }
    /// <summary>主角全属性微幅加成比例；硬上限 0.05（+5%）。</summary>
    [JsonPropertyName("stat_bonus_ratio")] public double StatBonusRatio { get; set; }
    [JsonPropertyName("description_zh")] public string DescriptionZh { get; set; } = string.Empty;
}

/// <summary>
/// All three liquidation lists use the same row shape, and nothing in this type links Category to
/// the list a row sits in.
/// </summary>
public sealed class ReincarnationLiquidationRuleEntry
{
    [JsonPropertyName("rule_id")] public string RuleId { get; set; } = string.Empty;
    /// <summary>Keep=保留属性库(账号/永久资源) / Convert=转换特权身份(道统羽翼/周天鼎 Tab4) / Reset=强行清空等级与功法。</summary>
    [JsonPropertyName("category")] public string Category { get; set; } = string.Empty;
    [JsonPropertyName("target_table")] public string TargetTable { get; set; } = string.Empty;
    [JsonPropertyName("description_zh")] public string DescriptionZh { get; set; } = string.Empty;
}

/// <summary>
/// 十二辰星宿兽环 & 合成秘境（与12生肖神兽解绑）：12枚独立星环采集卷宗 + 无名十二辰石窟 +
/// 浮生画坊·造物茶寮（合成NPC 2128_01袁太偶）+ 12合1 传家宝【真·十二辰兽环】。
/// 配置权威 JSON（严禁 C# 硬编码）：data/json/zodiac/zodiac_star_rings_r26.json。
/// </summary>
public sealed class ZodiacStarRingsCatalog
{
    /// <summary>
    /// These catalog defaults apply when the JSON leaves the fields out. Among the catalog-level
    /// fields, ValidateZodiacStarRingsCatalog checks only the decoupling flag, the rings and the
    /// heirloom.
    /// </summary>
    [JsonPropertyName("schema_version")] public string SchemaVersion { get; set; } = "1.0.0";
    [JsonPropertyName("recipe_id")] public string RecipeId { get; set; } = "R26";
    [JsonPropertyName("title_zh")] public string TitleZh { get; set; } = string.Empty;
    [JsonPropertyName("decoupled_from_zodiac_god_beasts")] public bool DecoupledFromZodiacGodBeasts { get; set; } = true;
    [JsonPropertyName("decoupling_note_zh")] public string DecouplingNoteZh { get; set; } = string.Empty;
    [JsonPropertyName("guide_npc_id")] public string GuideNpcId { get; set; } = "1001_07";
    [JsonPropertyName("guide_npc_name_zh")] public string GuideNpcNameZh { get; set; } = "袁守诚";
    [JsonPropertyName("grotto_scene_id")] public int GrottoSceneId { get; set; } = 2127;
    [JsonPropertyName("grotto_name_zh")] public string GrottoNameZh { get; set; } = "无名十二辰石窟";
    [JsonPropertyName("secret_passage_scene_id")] public int SecretPassageSceneId { get; set; } = 2128;
    [JsonPropertyName("secret_passage_name_zh")] public string SecretPassageNameZh { get; set; } = "浮生画坊·造物茶寮";
    [JsonPropertyName("synthesis_npc_id")] public string SynthesisNpcId { get; set; } = "2128_01";
    [JsonPropertyName("first_ring_discovered_flag")] public string FirstRingDiscoveredFlag { get; set; } = "ring.any_zodiac_ring_acquired";
    [JsonPropertyName("all_pillars_embedded_flag")] public string AllPillarsEmbeddedFlag { get; set; } = "zodiac.grotto.all_12_pillars_embedded";
    [JsonPropertyName("true_ring_synthesized_flag")] public string TrueRingSynthesizedFlag { get; set; } = "zodiac.heirloom.true_ring_synthesized";
    /// <summary>
    /// This property starts as a new spec, but an explicit JSON null still sets it to null, and the
    /// validator reports that case.
    /// </summary>
    [JsonPropertyName("heirloom_item")] public ZodiacHeirloomItemSpec HeirloomItem { get; set; } = new();
    [JsonPropertyName("rings")] public List<ZodiacStarRingEntry> Rings { get; set; } = new();
}

/// <summary>
/// The default ItemId matches the TrueZodiacHeirloomItemId constant, but the validator does not
/// compare the two.
/// </summary>
public sealed class ZodiacHeirloomItemSpec
{
    /// <summary>独立物品ID，严禁与现有 GDD §15.4 / S0 物品分级产出表冲突。</summary>
    [JsonPropertyName("item_id")] public int ItemId { get; set; } = 26000;
    [JsonPropertyName("item_key")] public string ItemKey { get; set; } = "heirloom_true_zodiac_star_ring";
    [JsonPropertyName("name_zh")] public string NameZh { get; set; } = "真·十二辰兽环";
    [JsonPropertyName("equip_slot")] public string EquipSlot { get; set; } = "Accessory";
    /// <summary>显式声明 1 级可穿戴（首世 Lv1 起手即可佩戴，唯一实战属性收益）。</summary>
    [JsonPropertyName("equip_level")] public int EquipLevel { get; set; } = 1;
    /// <summary>
    /// This flag and EquipLevel must both agree for validation: EquipLevel has to be 1 and this
    /// flag true, or one combined error is raised.
    /// </summary>
    [JsonPropertyName("can_wear_at_level_1")] public bool CanWearAtLevel1 { get; set; } = true;
    /// <summary>
    /// Validation rejects false here.
    /// </summary>
    [JsonPropertyName("stored_in_reincarnation_vault")] public bool StoredInReincarnationVault { get; set; } = true;
    [JsonPropertyName("vault_tab")] public int VaultTab { get; set; } = 1;
    [JsonPropertyName("all_stat_bonus")] public int AllStatBonus { get; set; } = 12;
    [JsonPropertyName("special_effect_zh")] public string SpecialEffectZh { get; set; } = string.Empty;
}

/// <summary>
/// One ring per pillar. Validation needs PillarIndex in 1..12 with no repeats, RingId and HookId
/// non-blank and unique ignoring case, and both ObtainedFlag and EmbeddedFlag non-blank.
/// </summary>
public sealed class ZodiacStarRingEntry
{
    [JsonPropertyName("pillar_index")] public int PillarIndex { get; set; }
    [JsonPropertyName("item_id")] public int ItemId { get; set; }
    [JsonPropertyName("ring_id")] public string RingId { get; set; } = string.Empty;
    /// <summary>对应12生肖地支（与山海十二神兽解绑后仍保留原生肖序对照）。</summary>
    [JsonPropertyName("zodiac_branch")] public string ZodiacBranch { get; set; } = string.Empty;
    [JsonPropertyName("constellation_name_zh")] public string ConstellationNameZh { get; set; } = string.Empty;
    [JsonPropertyName("ring_name_zh")] public string RingNameZh { get; set; } = string.Empty;
    [JsonPropertyName("hook_id")] public string HookId { get; set; } = string.Empty;
    [JsonPropertyName("hook_title_zh")] public string HookTitleZh { get; set; } = string.Empty;
    [JsonPropertyName("scene_name_zh")] public string SceneNameZh { get; set; } = string.Empty;
    [JsonPropertyName("related_npc_code")] public string RelatedNpcCode { get; set; } = string.Empty;
    [JsonPropertyName("prerequisite_flag")] public string PrerequisiteFlag { get; set; } = string.Empty;
    [JsonPropertyName("obtained_flag")] public string ObtainedFlag { get; set; } = string.Empty;
    [JsonPropertyName("embedded_flag")] public string EmbeddedFlag { get; set; } = string.Empty;
    [JsonPropertyName("trigger_description_zh")] public string TriggerDescriptionZh { get; set; } = string.Empty;
}

/// <summary>转世轮回 + 十二辰星宿兽环公约（与 server 端 14 类契约完全对齐，禁止自造字段）。</summary>
public static class ReincarnationAndZodiacRules
{
    /// <summary>轮回微幅加成硬上限：+5%（0.05，绝对禁止突破，与 S0 `progression_reincarnation` 一致）。</summary>
    public const double HardCapBonusRatio = 0.05;

    public const int TotalTianmingRoleCount = 19;
    public const int TotalYingshentuMeridianCount = 59;
    /// <summary>十二辰星宿兽环总数（解绑生肖神兽后的独立支线线索数量）。</summary>
    public const int TotalZodiacStarRingCount = 12;
    /// <summary>12合1 传家宝【真·十二辰兽环】（独立 ID，严禁冲突）。</summary>
    public const int TrueZodiacHeirloomItemId = 26000;

    /// <summary>
    /// 前3世微幅加成为 **0.0**（唯一目标是集齐「天命19角色」，检定 `collected >= role_ranks.future_swap.role_count`）；
    /// 第4世起按递减曲线硬封顶 +5%。当提供清单显式曲线时以清单为准（单源真相）。
    /// </summary>
    public static double ComputeDiminishingBonusRatio(int reincarnationIndex, ReincarnationManifestCatalog? manifest = null, double? customCapOverride = null)
    {
        // The cap is chosen in this order: the override, then the manifest value, then the
        // constant. It is then clamped into [0, 0.05], so it can only lower the limit. For
        // example, an override of 0.08 becomes 0.05, and a manifest value of 0.03 stays 0.03.
        var hardCap = Math.Clamp(customCapOverride ?? manifest?.HardCapBonusRatio ?? HardCapBonusRatio, 0.0, HardCapBonusRatio);
        // Every index up to 3, including 0 and negative values, returns 0 whatever the manifest
        // says.
        if (reincarnationIndex <= 3) return 0.0;

        var curve = manifest?.BonusCurveByReincarnationIndex;
        // The curve is used only when it is present and has at least one row. Otherwise control
        // goes straight to the built-in ladder.
        if (curve is { Count: > 0 })
        {
            // An exact index match wins. If the same index appears more than once, the first row
            // in list order is used.
            var exact = curve.FirstOrDefault(c => c.ReincarnationIndex == reincarnationIndex);
            if (exact is not null) return Math.Clamp(exact.StatBonusRatio, 0.0, hardCap);
            // The highest-index row covers all later lives. A gap below it falls through to the
            // ladder: with rows 4, 5 and 8, index 6 gives 0.045 from the ladder and index 10 gives
            // row 8's ratio.
            var beyond = curve.OrderByDescending(c => c.ReincarnationIndex).First();
            if (reincarnationIndex >= beyond.ReincarnationIndex) return Math.Clamp(beyond.StatBonusRatio, 0.0, hardCap);
        }

        // The built-in ladder gives 0.02, 0.035 and 0.045 for lives 4 to 6 and 0.05 from life 7
        // on. The result is still clamped, so a manifest cap of 0.03 turns life 5's 0.035 into
        // 0.03.
        var legacy = reincarnationIndex switch
        {
            4 => 0.02,
            5 => 0.035,
            6 => 0.045,
            _ => HardCapBonusRatio,
        };
        return Math.Clamp(legacy, 0.0, hardCap);
    }

    /// <summary>
    /// Returns every problem found. An empty list means the manifest passed. The null check still
    /// guards callers that pass null despite the non-nullable parameter.
    /// </summary>
    public static IReadOnlyList<string> ValidateReincarnationManifest(ReincarnationManifestCatalog manifest)
    {
        var errors = new List<string>();
        if (manifest == null) { errors.Add("reincarnation_manifest.json 反序列化为空。"); return errors; }
        if (!manifest.ForbidForcedSeasonalWipe) errors.Add("轮回配置必须显式锁死 forbid_forced_seasonal_wipe = true（严禁强制赛季清档）。");
        // The 1e-9 tolerance absorbs floating-point noise around 0.05. A zero cap is rejected
        // here, although ComputeDiminishingBonusRatio would simply clamp to it.
        if (manifest.HardCapBonusRatio <= 0 || manifest.HardCapBonusRatio > HardCapBonusRatio + 1e-9) errors.Add($"轮回微幅加成硬上限必须 <= +5% (0.05)，当前={manifest.HardCapBonusRatio}。");
        if (manifest.StarterProtagonistRoleId != "xiaoyaosheng") errors.Add("转世轮回重置后起点主角必须固定为 xiaoyaosheng（#01 逍遥生·大唐官府）。");
        if (manifest.StarterLevelAfterReset != 1) errors.Add("转世轮回重置后角色起始等级必须为 1 级。");
        // If any of the three lists is empty, one combined message is added.
        if (manifest.KeepRules.Count == 0 || manifest.ConvertRules.Count == 0 || manifest.ResetRules.Count == 0) errors.Add("轮回三分清算总表必须同时包含 Keep / Convert / Reset 三类规则。");
        foreach (var tier in manifest.BonusCurveByReincarnationIndex)
        {
            // A row at index 3 or below must be zero within 1e-9. A row can trigger both checks,
            // so index 2 with 0.07 adds two messages.
            if (tier.ReincarnationIndex <= 3 && Math.Abs(tier.StatBonusRatio) > 1e-9) errors.Add($"第 {tier.ReincarnationIndex} 世加成必须为 0.0（前3世仅用于集齐19角色）。");
            // This check applies to every row and also rejects negative ratios.
            if (tier.StatBonusRatio < 0 || tier.StatBonusRatio > HardCapBonusRatio + 1e-9) errors.Add($"第 {tier.ReincarnationIndex} 世加成 {tier.StatBonusRatio} 超出 +5% (0.05) 铁律上限。");
        }
        return errors;
    }

    /// <summary>
    /// Like the manifest validator, this gathers all problems into a list and returns early only on
    /// a null catalog.
    /// </summary>
    public static IReadOnlyList<string> ValidateZodiacStarRingsCatalog(ZodiacStarRingsCatalog catalog)
    {
        var errors = new List<string>();
        if (catalog == null) { errors.Add("zodiac_star_rings_r26.json 反序列化为空。"); return errors; }
        if (!catalog.DecoupledFromZodiacGodBeasts) errors.Add("《十二辰星宿兽环 R26》必须显式声明 decoupled_from_zodiac_god_beasts = true（与12生肖神兽解绑）。");
        // Together with the pillar check below, this means a valid catalog uses each pillar 1..12
        // exactly once.
        if (catalog.Rings.Count != TotalZodiacStarRingCount) errors.Add($"十二辰星宿兽环总数必须严格等于 {TotalZodiacStarRingCount}，当前={catalog.Rings.Count}。");

        var pillarIndices = new HashSet<int>();
        // The ring and hook id sets ignore case, so "Ring_A" and "ring_a" count as a duplicate.
        // HashSet.Add returns false on a repeat, so the second occurrence is the one reported.
        var ringIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var hookIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var ring in catalog.Rings)
        {
            // The || short-circuits, so an out-of-range pillar is reported without being added to
            // the set. A repeat and an out-of-range value share one message.
            if (ring.PillarIndex is < 1 or > ReincarnationAndZodiacRules.TotalZodiacStarRingCount || !pillarIndices.Add(ring.PillarIndex)) errors.Add($"十二辰兽环石柱序号必须覆盖 1..12 且无重复，异常项：{ring.RingId} (pillar={ring.PillarIndex})。");
            if (string.IsNullOrWhiteSpace(ring.RingId) || !ringIds.Add(ring.RingId)) errors.Add($"存在重复或空 ring_id: {ring.RingId}。");
            if (string.IsNullOrWhiteSpace(ring.HookId) || !hookIds.Add(ring.HookId)) errors.Add($"存在重复或空市井奇闻触发钩子 hook_id: {ring.HookId}。");
            if (string.IsNullOrWhiteSpace(ring.ObtainedFlag) || string.IsNullOrWhiteSpace(ring.EmbeddedFlag)) errors.Add($"兽环 [{ring.RingId}] 缺少 obtained_flag 或 embedded_flag。");
        }

        var heirloom = catalog.HeirloomItem;
        if (heirloom == null) errors.Add("缺少 12合1 传家宝 heirloom_item 定义。");
        else
        {
            // One message covers a blank slot, a level other than 1, or CanWearAtLevel1 being
            // false.
            if (string.IsNullOrWhiteSpace(heirloom.EquipSlot) || heirloom.EquipLevel != 1 || !heirloom.CanWearAtLevel1) errors.Add("传家宝【真·十二辰兽环】必须显式声明 equip_slot 且 equip_level = 1（1级可穿戴）。");
            if (!heirloom.StoredInReincarnationVault) errors.Add("传家宝【真·十二辰兽环】必须声明 stored_in_reincarnation_vault = true。");
        }
        return errors;
    }

    /// <summary>主线叙事 & 影生图试炼实例化装载（S0 leader 落档 §六(1)）：把
    /// data/json/narrative_catalogs/main_story_ch0_to_ch3.json + main_story_ch4_to_finale.json +
    /// yingshentu_meridian_batch1/2 真实读入并下沉到 QuestNarrativeConfigDomain.ApplyHotReloadAsync 公约层
    /// （前缀路由 chapter./finale. → _mainStory、meridian. → _meridians）。禁止 AppContext.BaseDirectory 私造路径。</summary>
    public static async Task<(int MainStoryCount, int YingshentuCount)> LoadAllMainStoryAndYingshentuIntoDomainAsync(QuestNarrativeConfigDomain domain, string? repoRootOverride = null)
    {
        // The null check runs before directory resolution, which itself throws
        // DirectoryNotFoundException when no directory can be found.
        ArgumentNullException.ThrowIfNull(domain);
        var narrativeCatalogsDir = ResolveNarrativeCatalogsJsonDirectory(repoRootOverride);

        int mainStoryCount = 0;
        // The files are applied in a fixed order, chapters 0–3 before chapter 4 to the finale.
        // Each one is a separate ApplyHotReloadAsync call tagged "seed-" plus the file name.
        foreach (var file in new[] { "main_story_ch0_to_ch3.json", "main_story_ch4_to_finale.json" })
        {
            var path = Path.Combine(narrativeCatalogsDir, file);
            // A missing file is skipped without error and adds nothing to the count.
            if (!File.Exists(path)) continue;
            var raw = await File.ReadAllTextAsync(path);
            // JsonDocument.Parse throws on malformed JSON, so a bad file stops loading before its
            // hot reload runs.
            using (var doc = JsonDocument.Parse(raw))
            {
                // The count is the root array length of the raw file, not what the domain
                // accepted. A file whose root is not an array adds 0 but is still applied.
                if (doc.RootElement.ValueKind == JsonValueKind.Array) mainStoryCount += doc.RootElement.GetArrayLength();
                var res = await domain.ApplyHotReloadAsync(raw, "seed-" + file);
                // A failed apply throws, and files later in the list are never read.
                if (!res.Success) throw new InvalidOperationException($"加载主线叙事配置 {file} 失败: {res.ErrorMessage}");
            }
        }

        int yingshentuCount = 0;
        // The meridian batches go into the same domain after both main-story files, with identical
        // skip, count and throw rules.
        foreach (var file in new[] { "yingshentu_meridian_batch1.json", "yingshentu_meridian_batch2.json" })
        {
            var path = Path.Combine(narrativeCatalogsDir, file);
            if (!File.Exists(path)) continue;
            var raw = await File.ReadAllTextAsync(path);
            using (var doc = JsonDocument.Parse(raw))
            {
                if (doc.RootElement.ValueKind == JsonValueKind.Array) yingshentuCount += doc.RootElement.GetArrayLength();
                var res = await domain.ApplyHotReloadAsync(raw, "seed-" + file);
                if (!res.Success) throw new InvalidOperationException($"加载影神图试炼配置 {file} 失败: {res.ErrorMessage}");
            }
        }

        return (mainStoryCount, yingshentuCount);
    }

    /// <summary>NPC 三态互动实例化装载（S0 §六(2)）：读取 data/json/world_quest/npc_tristate_ch0_ch3.json
    /// + npc_tristate_ch4_finale.json，经 WorldNpcsConfigDomain.ApplyHotReloadAsync 公约层实例化 NpcProfile，
    /// 实现 DailyRotation（忙碌）/ StoryLocked（剧情锁定，引用后续章节 Flag）/ QuestProvider（参与支线）
    /// 的前置达成后相互切换 + 一键状态流转（Intro/QuestOffered/InProgress/Settled）。返回装载的 Profile 数。</summary>
    public static async Task<int> LoadAllTriStateNpcsIntoDomainAsync(WorldNpcsConfigDomain domain, string? repoRootOverride = null)
    {
        // The NPC loader follows the same read-and-apply steps but counts nothing from the files.
        ArgumentNullException.ThrowIfNull(domain);
        var worldQuestDir = ResolveWorldQuestJsonDirectory(repoRootOverride);

        foreach (var file in new[] { "npc_tristate_ch0_ch3.json", "npc_tristate_ch4_finale.json" })
        {
            var path = Path.Combine(worldQuestDir, file);
            if (!File.Exists(path)) continue;
            var raw = await File.ReadAllTextAsync(path);
            // Each file is a separate apply. A failure throws before the second file is attempted.
            var res = await domain.ApplyHotReloadAsync(raw, "seed-" + file);
            if (!res.Success) throw new InvalidOperationException($"加载三态 NPC 配置 {file} 失败: {res.ErrorMessage}");
        }
        // This returns the domain's total profile count after both applies, not a count taken from
        // these files.
        return domain.Profiles.Count;
    }

    /// <summary>与 WorldProcessService.ResolveServerJsonDirectory（私有）同源：先按显式仓库根探测，再回退 DataPathResolver 公约。</summary>
    public static string ResolveWorldQuestJsonDirectory(string? repoRootOverride = null) => ResolveServerJsonSubDirectory(repoRootOverride, "world_quest");

    /// <summary>
    /// Same resolution as the world_quest directory, with the narrative_catalogs subdirectory.
    /// </summary>
    public static string ResolveNarrativeCatalogsJsonDirectory(string? repoRootOverride = null) => ResolveServerJsonSubDirectory(repoRootOverride, "narrative_catalogs");

    private static string ResolveServerJsonSubDirectory(string? repoRootOverride, params string[] subDirs)
    {
        // The "/"-joined form goes to DataPathResolver and the error messages. The candidate paths
        // are built with Path.Combine instead.
        var relative = string.Join("/", subDirs);

        if (!string.IsNullOrWhiteSpace(repoRootOverride))
        {
            // Candidates are tried in order and the first existing one wins. With root "/repo" and
            // "world_quest", "/repo/server/data/json/world_quest" is tried first, then
            // "/repo/data/json/world_quest", then "/repo/world_quest".
            foreach (var candidate in new[]
            {
                Path.Combine(new[] { repoRootOverride!, "server", "data", "json" }.Concat(subDirs).ToArray()),
                Path.Combine(new[] { repoRootOverride!, "data", "json" }.Concat(subDirs).ToArray()),
                Path.Combine(new[] { repoRootOverride! }.Concat(subDirs).ToArray()),
            })
            {
                if (Directory.Exists(candidate)) return candidate;
            }

            // If no candidate exists, DataPathResolver is asked with the same root before giving
            // up.
            var resolved = DataPathResolver.ResolveExistingDataDirectory(relative, repoRootOverride);
            if (!string.IsNullOrWhiteSpace(resolved)) return resolved!;

            // When a root is given and nothing is found, this throws without trying resolution
            // with a null root.
            throw new DirectoryNotFoundException($"无法定位 server/data/json/{relative} 配置目录（customRoot={repoRootOverride}）。");
        }

        // Without a root, only DataPathResolver is consulted, and a blank result throws.
        var fallback = DataPathResolver.ResolveExistingDataDirectory(relative, null);
        if (!string.IsNullOrWhiteSpace(fallback)) return fallback!;
        throw new DirectoryNotFoundException($"无法定位 server/data/json/{relative} 配置目录。");
    }
}
