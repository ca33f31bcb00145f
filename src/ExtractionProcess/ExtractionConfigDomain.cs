/*
 * Holds the live configuration for the extraction domain and lets operators inspect, validate,
 * hot-reload and roll it back. The constructor starts from BuildDefaultConfig, replaces that with
 * a seed JSON file when one is found, and stores a JSON snapshot under the starting version.
 * GetKnobs and CheckHealth read the current rules under _sync. PreviewDiff screens a draft for the
 * two locked booleans and lists which tunable keys it contains. ApplyHotReloadAsync runs that
 * preview, clamps and writes values under the lock, then reruns CheckHealth and restores a backup
 * if anything fails. Each successful reload gets a new version and snapshot, which RollbackAsync
 * can later restore by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.ExtractionProcess
{
    /// <summary>
    /// One instance owns Config, CurrentVersion and the snapshot map; every change to them after
    /// construction happens while _sync is held.
    /// </summary>
    public sealed class ExtractionConfigDomain : IVersionedConfigDomain
    {
        /// <summary>
        /// Used as DomainKey, as the domain tag on every health issue and result, and as a
        /// directory name in the seed-file search paths.
        /// </summary>
        public const string DomainKeyConst = "extraction";
        /// <summary>
        /// Shared by snapshots, reload backups and seed loading, so a snapshot deserializes with
        /// the same settings it was written with. Names match regardless of case, JSON comments and
        /// trailing commas are accepted, and enums read and write as names. These options apply
        /// only to (de)serialization; the draft lookups below use JsonElement and match names
        /// exactly.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOpts = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            Converters = { new JsonStringEnumConverter() }
        };

        public string DomainKey => DomainKeyConst;
        /// <summary>
        /// Replaced as a whole on seed load, failed reload and rollback; a successful reload
        /// instead assigns its fields through Config.Rules.
        /// </summary>
        public SoudacheConfigDocument Config { get; private set; }

        /// <summary>
        /// Monitor locks are reentrant, which matters because ApplyHotReloadAsync calls CheckHealth
        /// while it already holds this lock.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Maps a version string to the serialized Config. Keys compare case-insensitively, so
        /// "V-5" finds "v-5". Entries are never removed, so versions newer than a rollback target
        /// stay available.
        /// </summary>
        private readonly Dictionary<string, string> _snapshots = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// This initial value survives only when no seed file loads; a loaded seed sets "seed-"
        /// plus its schema version, and each successful reload sets "v-" plus Unix milliseconds.
        /// </summary>
        public string CurrentVersion { get; private set; } = "v1.0.0-seed";

        /// <summary>
        /// A null or blank customDataRoot makes the seed search go through DataPathResolver instead
        /// of the four fixed candidates.
        /// </summary>
        public ExtractionConfigDomain(string customDataRoot = null)
        {
            Config = BuildDefaultConfig();
            TryLoadSeedFile(customDataRoot);
            // The snapshot must come after the seed load so that the stored JSON and its version
            // key describe the configuration actually in use.
            SaveSnapshotUnlocked(CurrentVersion);
        }

        /// <summary>
        /// Builds a fresh list on each call. DefaultValue carries the current rule value, not the
        /// factory default. Min and Max mirror the Math.Clamp bounds in ApplyHotReloadAsync, so the
        /// two must be edited together. The last two entries are the locked booleans that
        /// PreviewDiff refuses to switch off and that no reload writes.
        /// </summary>
        public IReadOnlyList<KnobDescriptor> GetKnobs()
        {
            // Reading every rule under the lock keeps the returned values from mixing old and new
            // fields of a reload in progress.
            lock (_sync)
            {
                var c = Config.Rules;
                return new List<KnobDescriptor>
                {
                    new KnobDescriptor(
                        Key: "run_duration_seconds",
                        LabelZh: "单局总限时秒数",
                        DescriptionZh: "秘境搜打撤单局独立位面倒计时总秒数（默认 480 秒即 8 分钟）。",
                        ValueType: KnobValueType.Int,
                        DefaultValue: c.RunDurationSeconds,
                        Min: 120,
                        Max: 1800,
                        IronLawLocked: false,
                        GroupTitleZh: "节奏与潜行心跳旋钮",
                        UnitZh: "秒"
                    ),
                    new KnobDescriptor(
                        Key: "entry_merit_cost",
                        LabelZh: "入场功德门票",
                        DescriptionZh: "每次进入秘境搜打撤扣除的功德门票点数（默认 40 点功德）。",
                        ValueType: KnobValueType.Int,
                        DefaultValue: c.EntryMeritCost,
                        Min: 10,
                        Max: 200,
                        IronLawLocked: false,
                        GroupTitleZh: "节奏与潜行心跳旋钮",
                        UnitZh: "点功德"
                    ),
                    new KnobDescriptor(
                        Key: "daily_max_runs",
                        LabelZh: "每日限入局数",
                        DescriptionZh: "单账号每日最多允许开启秘境搜打撤的局数上限（默认每日限 3 局）。",
                        ValueType: KnobValueType.Int,
                        DefaultValue: c.DailyMaxRuns,
                        Min: 1,
                        Max: 10,
                        IronLawLocked: false,
                        GroupTitleZh: "节奏与潜行心跳旋钮",
                        UnitZh: "局/日"
                    ),
                    new KnobDescriptor(
                        Key: "alert_radius_grids",
                        LabelZh: "怪物警戒半径格数",
                        DescriptionZh: "巡逻怪发现玩家并亮起地面红圈与头顶感叹号的警戒半径（默认 8 格）。",
                        ValueType: KnobValueType.Int,
                        DefaultValue: c.AlertRadiusGrids,
                        Min: 3,
                        Max: 15,
                        IronLawLocked: false,
                        GroupTitleZh: "节奏与潜行心跳旋钮",
                        UnitZh: "格"
                    ),
                    new KnobDescriptor(
                        Key: "alert_buffer_seconds",
                        LabelZh: "警戒逃生缓冲秒数",
                        DescriptionZh: "玩家踏入 8 格警戒圈后可走位脱离的反应缓冲窗口秒数（默认 2.0 秒，<=2 格贴脸即战）。",
                        ValueType: KnobValueType.Float,
                        DefaultValue: c.AlertBufferSeconds,
                        Min: 0.5,
                        Max: 5.0,
                        IronLawLocked: false,
                        GroupTitleZh: "节奏与潜行心跳旋钮",
                        UnitZh: "秒"
                    ),
                    new KnobDescriptor(
                        Key: "search_channel_seconds",
                        LabelZh: "开箱读条秒数",
                        DescriptionZh: "开启木匣/玉匣/太初古棺的无打断搜索读条时长（默认 3.0 秒，移动或进战立即打断）。",
                        ValueType: KnobValueType.Float,
                        DefaultValue: c.SearchChannelSeconds,
                        Min: 1.0,
                        Max: 10.0,
                        IronLawLocked: false,
                        GroupTitleZh: "节奏与潜行心跳旋钮",
                        UnitZh: "秒"
                    ),
                    new KnobDescriptor(
                        Key: "extract_channel_seconds",
                        LabelZh: "撤离读条秒数",
                        DescriptionZh: "抵达撤离法阵后将临时摸金包原子转正入主背包的无打断读条时长（默认 5.0 秒）。",
                        ValueType: KnobValueType.Float,
                        DefaultValue: c.ExtractChannelSeconds,
                        Min: 2.0,
                        Max: 15.0,
                        IronLawLocked: false,
                        GroupTitleZh: "节奏与潜行心跳旋钮",
                        UnitZh: "秒"
                    ),
                    new KnobDescriptor(
                        Key: "initial_chest_count",
                        LabelZh: "初始秘藏宝箱数",
                        DescriptionZh: "开局从地图锚点池不重叠投放的宝箱总数（默认 20 个：12木匣/6玉匣/2太初古棺）。",
                        ValueType: KnobValueType.Int,
                        DefaultValue: c.InitialChestCount,
                        Min: 5,
                        Max: 40,
                        IronLawLocked: false,
                        GroupTitleZh: "产耗与气运旋钮",
                        UnitZh: "个"
                    ),
                    new KnobDescriptor(
                        Key: "respawn_chest_count",
                        LabelZh: "180秒动态补刷宝箱数",
                        DescriptionZh: "每满 180 秒在远离玩家 >= 15 格空闲锚点动态补刷的宝箱数（默认 8 个）。",
                        ValueType: KnobValueType.Int,
                        DefaultValue: c.RespawnChestCount,
                        Min: 1,
                        Max: 20,
                        IronLawLocked: false,
                        GroupTitleZh: "产耗与气运旋钮",
                        UnitZh: "个"
                    ),
                    new KnobDescriptor(
                        Key: "high_luck_special_skill_mult",
                        LabelZh: "高气运盲盒特技权重倍率",
                        DescriptionZh: "秘境带出未鉴定神兵/灵饰盲盒的蓝字特技、双加、简易/不磨权重放大倍率（默认 2.0x）。",
                        ValueType: KnobValueType.Float,
                        DefaultValue: c.HighLuckSpecialSkillMult,
                        Min: 1.0,
                        Max: 5.0,
                        IronLawLocked: false,
                        GroupTitleZh: "产耗与气运旋钮",
                        UnitZh: "倍"
                    ),
                    new KnobDescriptor(
                        Key: "zodiac_ring_easter_egg_prob",
                        LabelZh: "太初古棺十二辰兽环彩蛋概率",
                        DescriptionZh: "开启太初古棺时触发模块 26「十二辰星宿兽环·古冢摸棺」彩蛋的基础概率（默认 3%）。",
                        ValueType: KnobValueType.Percent,
                        DefaultValue: c.ZodiacRingEasterEggProb,
                        Min: 0.005,
                        Max: 1.0,
                        IronLawLocked: false,
                        GroupTitleZh: "产耗与气运旋钮",
                        UnitZh: "%"
                    ),
                    new KnobDescriptor(
                        Key: "forbid_raw_silver_drop",
                        LabelZh: "🔒局内零裸银两掉落铁律锁",
                        DescriptionZh: "强制秘境局内零裸银两掉落，所有产出均为待撤离未鉴定盲盒、玉魄原石、器灵核与神兜兜碎片。",
                        ValueType: KnobValueType.Boolean,
                        DefaultValue: c.ForbidRawSilverDrop,
                        IronLawLocked: true,
                        GroupTitleZh: "经济与安全铁律锁",
                        LockedReasonZh: "经济铁律：秘境搜打撤局内严禁直接掉落裸银两，防止外挂脚本零成本刷银。"
                    ),
                    new KnobDescriptor(
                        Key: "never_destroy_worn_equipment",
                        LabelZh: "🔒战败绝不损毁已穿戴装备本体铁律锁",
                        DescriptionZh: "无契约团灭或 8 分钟超时仅损毁 cs_extraction_temp_bags 临时包战利品，100% 保护玩家已穿戴装备与主背包。",
                        ValueType: KnobValueType.Boolean,
                        DefaultValue: c.NeverDestroyWornEquipment,
                        IronLawLocked: true,
                        GroupTitleZh: "经济与安全铁律锁",
                        LockedReasonZh: "安全铁律：搜打撤战败或超时只碎临时摸金囊，绝不损毁玩家自身已穿戴装备与主背包财产。"
                    )
                };
            }
        }

        /// <summary>
        /// Checks the configuration against fixed floors and exact sums and adds one issue per
        /// failed group, each built with true as its last argument. Example: InitialPatrolCount 12
        /// with 7 normal, 4 elite and 0 boss patrols sums to 11, so EX_PATROL_COUNT_MISMATCH is
        /// added. Some floors, such as RunDurationSeconds at least 60, sit below the knob range, so
        /// a clamped reload value always passes them.
        /// </summary>
        public HealthCheckReport CheckHealth()
        {
            var issues = new List<HealthCheckIssue>();
            SoudacheRulesConfig r;
            lock (_sync)
            {
                r = Config.Rules;
                // Fails on an empty list, or on any NPC whose key is null, empty or whitespace.
                if (Config.EntryNpcs.Count == 0 || Config.EntryNpcs.Any(n => string.IsNullOrWhiteSpace(n.NpcKey)))
                {
                    issues.Add(new HealthCheckIssue(HealthDimension.EntryReachable, "EX_ENTRY_NPC_MISSING", "秘境搜打撤缺少入口 NPC（鬼市魅娘 1285_23 / 袁天罡之徒 1001_183）。", DomainKeyConst, true));
                }
                // Both the rule count and the candidate list must reach 3; the default map
                // supplies 5 portal candidates.
                if (r.ExtractionPortalCount < 3 || Config.MapAnchors.PortalCandidates.Count < 3)
                {
                    issues.Add(new HealthCheckIssue(HealthDimension.EntryReachable, "EX_PORTAL_ANCHORS_INSUFFICIENT", "秘境撤离法阵数量或候选锚点不足 3 处。", DomainKeyConst, true));
                }
                // Both parts must hold: at least 12 patrols and tier counts that add up exactly.
                // Example: 13 total with 7+4+1 fails because 12 differs from 13.
                if (r.InitialPatrolCount < 12 || (r.InitialNormalPatrolCount + r.InitialElitePatrolCount + r.InitialBossPatrolCount) != r.InitialPatrolCount)
                {
                    issues.Add(new HealthCheckIssue(HealthDimension.EncounterSkillsValid, "EX_PATROL_COUNT_MISMATCH", "初始巡逻怪配置必须满足 12 只（7普通+4精英+1古冢首领）。", DomainKeyConst, true));
                }
                // Chest tiers must add up to InitialChestCount, which must be at least 20, so an
                // initial_chest_count draft that the tiers do not add up to is refused.
                if (r.InitialChestCount < 20 || (r.InitialWoodenBoxCount + r.InitialJadeBoxCount + r.InitialPrimordialCoffinCount) != r.InitialChestCount || r.ZodiacRingItemTemplateId <= 0)
                {
                    issues.Add(new HealthCheckIssue(HealthDimension.ItemFieldsComplete, "EX_CHEST_OR_ZODIAC_RING_INVALID", "初始宝箱配比（20箱）或太初古棺十二辰兽环模板 ID 配置不完整。", DomainKeyConst, true));
                }
                // No reload writes these two fields and PreviewDiff rejects drafts that set them
                // false, so this check catches a seed file or restored document that has them off.
                if (!r.ForbidRawSilverDrop || !r.NeverDestroyWornEquipment)
                {
                    issues.Add(new HealthCheckIssue(HealthDimension.PoolBindingCompliant, "EX_IRON_LAW_BROKEN", "违反秘境搜打撤铁律：必须锁定「局内零裸银两」与「战败绝不损毁已穿戴装备本体」。", DomainKeyConst, true));
                }
                if (r.EntryMeritCost <= 0)
                {
                    issues.Add(new HealthCheckIssue(HealthDimension.PoolBindingCompliant, "EX_MERIT_TICKET_INVALID", "秘境搜打撤入场功德门票必须大于 0。", DomainKeyConst, true));
                }
                // RespawnMinDistanceGrids is not among the knobs, so only a loaded document can
                // change it.
                if (r.DailyMaxRuns < 1 || r.RunDurationSeconds < 60 || r.RespawnMinDistanceGrids < 15)
                {
                    issues.Add(new HealthCheckIssue(HealthDimension.LockoutConfigured, "EX_LOCKOUT_OR_RESPAWN_INVALID", "每日限入局数、单局倒计时或 180s 补刷最小安全距离（>=15格）配置不合法。", DomainKeyConst, true));
                }
                // Ordinal comparison, so case and surrounding spaces must match exactly.
                if (!string.Equals(Config.SystemDomain, "gp.hardcore.soudache", StringComparison.Ordinal))
                {
                    issues.Add(new HealthCheckIssue(HealthDimension.LedgerConnected, "EX_SYSTEM_DOMAIN_MISMATCH", "秘境搜打撤经济账本域必须绑定为 'gp.hardcore.soudache'。", DomainKeyConst, true));
                }
            }
            return new HealthCheckReport(DomainKeyConst, CurrentVersion, issues, DateTimeOffset.UtcNow);
        }

        /// <summary>
        /// Validates only: it takes no lock and changes no state. Values are not range-checked
        /// here; ranges are enforced by clamping in ApplyHotReloadAsync.
        /// </summary>
        public ConfigDiffPreview PreviewDiff(string draftJson)
        {
            // Null, empty or whitespace drafts are rejected with an empty change list.
            if (string.IsNullOrWhiteSpace(draftJson))
            {
                return new ConfigDiffPreview(DomainKeyConst, CurrentVersion, false, "草稿 JSON 不能为空。", Array.Empty<string>(), new[] { "草稿 JSON 为空" });
            }

            try
            {
                var violations = new List<string>();
                var changes = new List<string>();
                // Malformed text throws a JsonException here. A root that is not an object, such
                // as "[1]", makes the property lookups below throw InvalidOperationException. The
                // catch below turns both into an invalid preview.
                using var doc = JsonDocument.Parse(draftJson);
                var root = doc.RootElement;

                // Only an explicit JSON false blocks the draft; a missing key, or a non-boolean
                // such as the string "false", is treated as not present.
                if (TryGetBoolProperty(root, "forbid_raw_silver_drop", out bool v1) && !v1)
                {
                    violations.Add("铁律拦截：forbid_raw_silver_drop（🔒局内零裸银两掉落铁律锁）禁止关闭。");
                }
                if (TryGetBoolProperty(root, "never_destroy_worn_equipment", out bool v2) && !v2)
                {
                    violations.Add("铁律拦截：never_destroy_worn_equipment（🔒战败绝不损毁已穿戴装备本体铁律锁）禁止关闭。");
                }

                // Must list the same keys ApplyHotReloadAsync applies. The locked booleans are
                // absent, so a draft that sets them true is not reported as a change.
                string[] supportedKeys = new[]
                {
                    "run_duration_seconds", "entry_merit_cost", "daily_max_runs", "alert_radius_grids",
                    "alert_buffer_seconds", "search_channel_seconds", "extract_channel_seconds",
                    "initial_chest_count", "respawn_chest_count", "high_luck_special_skill_mult",
                    "zodiac_ring_easter_egg_prob"
                };
                foreach (var key in supportedKeys)
                {
                    // Presence alone counts as a change, even when the value equals the current
                    // one; {"rules":{"daily_max_runs":3}} lists daily_max_runs.
                    if (HasProperty(root, key)) changes.Add(key);
                }

                bool valid = violations.Count == 0;
                // When no supported key is present, DefaultIfEmpty substitutes a placeholder so
                // the summary never shows an empty list, and the draft still counts as valid.
                string summary = valid
                    ? $"秘境搜打撤域 (extraction) 草稿校验通过（变更项：{string.Join(", ", changes.DefaultIfEmpty("配置结构更新"))}）。"
                    : $"秘境搜打撤域草稿存在 {violations.Count} 处铁律违规：{string.Join("；", violations)}";

                return new ConfigDiffPreview(
                    DomainKey: DomainKeyConst,
                    BaseVersion: CurrentVersion,
                    IsDraftValid: valid,
                    HumanSummaryZh: summary,
                    ChangedKnobKeys: changes,
                    ValidationErrors: violations.Count > 0 ? violations : null
                );
            }
            catch (Exception ex)
            {
                // Any exception from parsing or lookup produces an invalid preview carrying the
                // exception message.
                return new ConfigDiffPreview(DomainKeyConst, CurrentVersion, false, $"草稿 JSON 解析失败：{ex.Message}", Array.Empty<string>(), new[] { ex.Message });
            }
        }

        /// <summary>
        /// Runs synchronously and returns an already completed ValueTask. Order: preview, lock,
        /// back up, write clamped values, health check, then either restore the backup or assign a
        /// new version and snapshot.
        /// </summary>
        public ValueTask<ConfigHotReloadResult> ApplyHotReloadAsync(string draftJson, string operatorName, CancellationToken ct = default)
        {
            string before = CurrentVersion;
            // The preview runs before the lock is taken, so a draft rejected here never touches
            // Config, and the result reports the version unchanged.
            var diff = PreviewDiff(draftJson);
            if (!diff.IsDraftValid)
            {
                return ValueTask.FromResult(new ConfigHotReloadResult(false, DomainKeyConst, before, CurrentVersion, operatorName, DateTimeOffset.UtcNow, diff.HumanSummaryZh));
            }

            lock (_sync)
            {
                // Taken under the lock before any write. Deserializing it later yields a fresh
                // document that replaces the edited one.
                string backupOriginalJson = JsonSerializer.Serialize(Config, JsonOpts);
                try
                {
                    // Syntax cannot fail on this second parse because the preview passed, but
                    // lookups still can. For example, "daily_max_runs":"3" makes TryGetInt32 throw
                    // on a string, and the catch below restores the backup.
                    using var doc = JsonDocument.Parse(draftJson);
                    var root = doc.RootElement;

                    // Each key is looked up first at the root, then inside a "rules" object, and
                    // its value is clamped into the knob range. Examples: run_duration_seconds
                    // 3000 becomes 1800, and 60 becomes 120. A fractional 3.5 for an int key is
                    // not found, so that field keeps its value.
                    var currentRules = Config.Rules;
                    if (TryGetIntProperty(root, "run_duration_seconds", out int rds)) currentRules.RunDurationSeconds = Math.Clamp(rds, 120, 1800);
                    if (TryGetIntProperty(root, "entry_merit_cost", out int emc)) currentRules.EntryMeritCost = Math.Clamp(emc, 10, 200);
                    if (TryGetIntProperty(root, "daily_max_runs", out int dmr)) currentRules.DailyMaxRuns = Math.Clamp(dmr, 1, 10);
                    if (TryGetIntProperty(root, "alert_radius_grids", out int arg_val)) currentRules.AlertRadiusGrids = Math.Clamp(arg_val, 3, 15);
                    if (TryGetDoubleProperty(root, "alert_buffer_seconds", out double abs)) currentRules.AlertBufferSeconds = Math.Clamp(abs, 0.5, 5.0);
                    if (TryGetDoubleProperty(root, "search_channel_seconds", out double sch)) currentRules.SearchChannelSeconds = Math.Clamp(sch, 1.0, 10.0);
                    if (TryGetDoubleProperty(root, "extract_channel_seconds", out double ech)) currentRules.ExtractChannelSeconds = Math.Clamp(ech, 2.0, 15.0);
                    if (TryGetIntProperty(root, "initial_chest_count", out int icc)) currentRules.InitialChestCount = Math.Clamp(icc, 5, 40);
                    if (TryGetIntProperty(root, "respawn_chest_count", out int rcc)) currentRules.RespawnChestCount = Math.Clamp(rcc, 1, 20);
                    if (TryGetDoubleProperty(root, "high_luck_special_skill_mult", out double hlm)) currentRules.HighLuckSpecialSkillMult = Math.Clamp(hlm, 1.0, 5.0);
                    if (TryGetDoubleProperty(root, "zodiac_ring_easter_egg_prob", out double zrp)) currentRules.ZodiacRingEasterEggProb = Math.Clamp(zrp, 0.005, 1.0);

                    // Health is judged on the edited configuration, and any single issue undoes
                    // the whole draft.
                    var health = CheckHealth();
                    if (!health.IsAllGreen)
                    {
                        // If the backup deserializes to null, factory defaults are used instead.
                        // CurrentVersion is not changed on this path.
                        Config = JsonSerializer.Deserialize<SoudacheConfigDocument>(backupOriginalJson, JsonOpts) ?? BuildDefaultConfig();
                        // Only the first issue's message is reported, even when several checks
                        // failed.
                        string msg = health.Issues.FirstOrDefault()?.MessageZh ?? "六维健康体检未通过";
                        return ValueTask.FromResult(new ConfigHotReloadResult(false, DomainKeyConst, before, CurrentVersion, operatorName, DateTimeOffset.UtcNow, msg));
                    }

                    // The new version is "v-" followed by the current Unix time in milliseconds.
                    // The snapshot stored under it becomes a rollback target.
                    CurrentVersion = $"v-{DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}";
                    SaveSnapshotUnlocked(CurrentVersion);
                    return ValueTask.FromResult(new ConfigHotReloadResult(true, DomainKeyConst, before, CurrentVersion, operatorName, DateTimeOffset.UtcNow, null));
                }
                catch (Exception ex)
                {
                    // Exceptions take the same restore path as a failed health check, and the
                    // result carries the exception text.
                    Config = JsonSerializer.Deserialize<SoudacheConfigDocument>(backupOriginalJson, JsonOpts) ?? BuildDefaultConfig();
                    return ValueTask.FromResult(new ConfigHotReloadResult(false, DomainKeyConst, before, CurrentVersion, operatorName, DateTimeOffset.UtcNow, ex.Message));
                }
            }
        }

        /// <summary>
        /// Restores a stored snapshot by version without preview or health check, so the
        /// configuration comes back exactly as it was saved. The result always names "rollback" as
        /// the operator.
        /// </summary>
        public ValueTask<ConfigHotReloadResult> RollbackAsync(string targetVersion, CancellationToken ct = default)
        {
            string before = CurrentVersion;
            lock (_sync)
            {
                // Lookup is case-insensitive; an unknown version leaves everything unchanged.
                if (!_snapshots.TryGetValue(targetVersion, out string snapshotJson))
                {
                    return ValueTask.FromResult(new ConfigHotReloadResult(false, DomainKeyConst, before, CurrentVersion, "rollback", DateTimeOffset.UtcNow, $"未找到目标历史版本 '{targetVersion}'。"));
                }
                // Deserializing produces a new object, so later reloads that edit Config do not
                // alter the stored snapshot string.
                var restored = JsonSerializer.Deserialize<SoudacheConfigDocument>(snapshotJson, JsonOpts);
                if (restored != null)
                {
                    Config = restored;
                    // CurrentVersion takes targetVersion as the caller spelled it, which may
                    // differ in case from the stored key.
                    CurrentVersion = targetVersion;
                }
            }
            return ValueTask.FromResult(new ConfigHotReloadResult(true, DomainKeyConst, before, CurrentVersion, "rollback", DateTimeOffset.UtcNow, null));
        }

        /// <summary>
        /// Takes no lock itself; the constructor and ApplyHotReloadAsync call it while no other
        /// thread can race or while holding _sync. Saving an existing version overwrites its entry.
        /// </summary>
        private void SaveSnapshotUnlocked(string version)
        {
            _snapshots[version] = JsonSerializer.Serialize(Config, JsonOpts);
        }

        /// <summary>
        /// With a custom root, four paths are tried from most to least nested, for example
        /// root/server/data/json/extraction/soudache_config.json first. The first file that exists
        /// is loaded and the search stops, even if that file then fails to parse.
        /// </summary>
        private void TryLoadSeedFile(string customDataRoot)
        {
            if (!string.IsNullOrWhiteSpace(customDataRoot))
            {
                string[] candidates = new[]
                {
                    Path.Combine(customDataRoot, "server", "data", "json", DomainKeyConst, "soudache_config.json"),
                    Path.Combine(customDataRoot, "data", "json", DomainKeyConst, "soudache_config.json"),
                    Path.Combine(customDataRoot, DomainKeyConst, "soudache_config.json"),
                    Path.Combine(customDataRoot, "soudache_config.json")
                };
                foreach (var cand in candidates)
                {
                    if (File.Exists(cand))
                    {
                        LoadFromFilePath(cand);
                        return;
                    }
                }
            }
            else
            {
                // File.Exists returns false for a null or missing path, so when nothing resolves
                // the defaults stay in place.
                string resolved = DataPathResolver.ResolveExistingDataFile("extraction/soudache_config.json", null);
                if (File.Exists(resolved))
                {
                    LoadFromFilePath(resolved);
                }
            }
        }

        /// <summary>
        /// A read or parse failure, or a null result, keeps Config and CurrentVersion as they were.
        /// A loaded file replaces Config entirely, so any field it omits takes the initial value of
        /// its document type. SchemaVersion "1.0.0" gives version "seed-1.0.0".
        /// </summary>
        private void LoadFromFilePath(string path)
        {
            try
            {
                string text = File.ReadAllText(path);
                var loaded = JsonSerializer.Deserialize<SoudacheConfigDocument>(text, JsonOpts);
                if (loaded != null)
                {
                    Config = loaded;
                    CurrentVersion = "seed-" + loaded.SchemaVersion;
                }
            }
            catch
            {
                // 忽略解析异常
            }
        }

        /// <summary>
        /// Checks the root first, then a nested "rules" object. JsonElement.TryGetProperty matches
        /// names case-sensitively, unlike JsonOpts, and throws when root is not an object.
        /// </summary>
        private static bool HasProperty(JsonElement root, string key)
        {
            if (root.TryGetProperty(key, out _)) return true;
            if (root.TryGetProperty("rules", out var rulesObj) && rulesObj.ValueKind == JsonValueKind.Object && rulesObj.TryGetProperty(key, out _)) return true;
            return false;
        }

        /// <summary>
        /// A root value that does not fit Int32, such as 3.5 or 3000000000, falls through to the
        /// "rules" lookup. TryGetInt32 throws when the value is not a JSON number at all. On a
        /// miss, val is set to 0 and false is returned.
        /// </summary>
        private static bool TryGetIntProperty(JsonElement root, string key, out int val)
        {
            if (root.TryGetProperty(key, out var prop) && prop.TryGetInt32(out val)) return true;
            if (root.TryGetProperty("rules", out var rulesObj) && rulesObj.ValueKind == JsonValueKind.Object && rulesObj.TryGetProperty(key, out var prop2) && prop2.TryGetInt32(out val)) return true;
            val = 0;
            return false;
        }

        /// <summary>
        /// TryGetDouble accepts any JSON number, including integers, so 2 reads as 2.0. It also
        /// throws on non-numbers.
        /// </summary>
        private static bool TryGetDoubleProperty(JsonElement root, string key, out double val)
        {
            if (root.TryGetProperty(key, out var prop) && prop.TryGetDouble(out val)) return true;
            if (root.TryGetProperty("rules", out var rulesObj) && rulesObj.ValueKind == JsonValueKind.Object && rulesObj.TryGetProperty(key, out var prop2) && prop2.TryGetDouble(out val)) return true;
            val = 0;
            return false;
        }

        /// <summary>
        /// Checks ValueKind before GetBoolean, so strings and nulls count as not found instead of
        /// throwing.
        /// </summary>
        private static bool TryGetBoolProperty(JsonElement root, string key, out bool val)
        {
            if (root.TryGetProperty(key, out var prop) && (prop.ValueKind == JsonValueKind.True || prop.ValueKind == JsonValueKind.False))
            {
                val = prop.GetBoolean();
                return true;
            }
            if (root.TryGetProperty("rules", out var rulesObj) && rulesObj.ValueKind == JsonValueKind.Object && rulesObj.TryGetProperty(key, out var prop2) && (prop2.ValueKind == JsonValueKind.True || prop2.ValueKind == JsonValueKind.False))
            {
                val = prop2.GetBoolean();
                return true;
            }
            val = false;
            return false;
        }

        /// <summary>
        /// Returns a new object on each call, so callers may edit it freely; it also serves as the
        /// fallback when a backup deserializes to null. Rule values come from SoudacheRulesConfig's
        /// own initializers. The map has 3 spawn and 5 portal candidates, 40 chest candidates (the
        /// initial_chest_count maximum), and 16 patrol routes, each a straight horizontal or
        /// vertical segment.
        /// </summary>
        public static SoudacheConfigDocument BuildDefaultConfig()
        {
            // SystemDomain must equal the string CheckHealth compares against, and every NpcKey
            // here is non-blank, so both of those checks pass.
            return new SoudacheConfigDocument
            {
                SchemaVersion = "1.0.0",
                SystemDomain = "gp.hardcore.soudache",
                EntryNpcs = new List<SoudacheEntryNpcConfig>
                {
                    new SoudacheEntryNpcConfig { NpcKey = "1285_23", SceneId = 1285, NpcName = "鬼市·魅娘", X = 64, Y = 48 },
                    new SoudacheEntryNpcConfig { NpcKey = "1001_183", SceneId = 1001, NpcName = "袁天罡之徒", X = 182, Y = 116 }
                },
                Tiers = new List<SoudacheTierConfig>
                {
                    new SoudacheTierConfig { TierId = "normal_tomb", DisplayName = "普通摸金层（古冢外围）", MinLevel = 65, RecommendedLevel = 69, LuckWeightMultiplier = 2.0, MonsterLevelFloor = 69 },
                    new SoudacheTierConfig { TierId = "abyss_tomb", DisplayName = "深渊高危层（太初玄宫）", MinLevel = 100, RecommendedLevel = 109, LuckWeightMultiplier = 2.5, MonsterLevelFloor = 109 }
                },
                Rules = new SoudacheRulesConfig(),
                MapAnchors = new SoudacheMapAnchorsConfig
                {
                    SpawnCandidates = new List<GridCoord> { new GridCoord(10, 10), new GridCoord(12, 14), new GridCoord(15, 10) },
                    PortalCandidates = new List<GridCoord>
                    {
                        new GridCoord(110, 20), new GridCoord(20, 110), new GridCoord(115, 115), new GridCoord(60, 115), new GridCoord(115, 60)
                    },
                    ChestCandidates = new List<GridCoord>
                    {
                        new GridCoord(22, 18), new GridCoord(28, 24), new GridCoord(34, 16),
                        new GridCoord(40, 22), new GridCoord(46, 30), new GridCoord(52, 18),
                        new GridCoord(58, 26), new GridCoord(64, 32), new GridCoord(70, 20),
                        new GridCoord(76, 28), new GridCoord(82, 36), new GridCoord(88, 24),
                        new GridCoord(94, 32), new GridCoord(100, 40), new GridCoord(24, 44),
                        new GridCoord(32, 50), new GridCoord(38, 58), new GridCoord(44, 46),
                        new GridCoord(50, 54), new GridCoord(56, 62), new GridCoord(62, 48),
                        new GridCoord(68, 56), new GridCoord(74, 64), new GridCoord(80, 52),
                        new GridCoord(86, 60), new GridCoord(92, 68), new GridCoord(98, 56),
                        new GridCoord(104, 64), new GridCoord(26, 76), new GridCoord(34, 82),
                        new GridCoord(42, 90), new GridCoord(48, 78), new GridCoord(54, 86),
                        new GridCoord(62, 94), new GridCoord(68, 82), new GridCoord(76, 90),
                        new GridCoord(84, 98), new GridCoord(90, 86), new GridCoord(96, 94),
                        new GridCoord(102, 102)
                    },
                    PatrolRoutes = new List<SoudachePatrolRouteAnchor>
                    {
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(25, 20), End = new GridCoord(25, 32) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(36, 25), End = new GridCoord(48, 25) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(55, 22), End = new GridCoord(55, 36) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(72, 26), End = new GridCoord(84, 26) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(90, 30), End = new GridCoord(90, 44) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(30, 48), End = new GridCoord(42, 48) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(48, 52), End = new GridCoord(48, 66) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(64, 50), End = new GridCoord(76, 50) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(82, 58), End = new GridCoord(82, 72) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(96, 60), End = new GridCoord(108, 60) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(32, 80), End = new GridCoord(32, 94) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(50, 84), End = new GridCoord(64, 84) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(70, 88), End = new GridCoord(70, 102) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(86, 88), End = new GridCoord(100, 88) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(40, 100), End = new GridCoord(54, 100) },
                        new SoudachePatrolRouteAnchor { Start = new GridCoord(78, 104), End = new GridCoord(92, 104) }
                    }
                }
            };
        }
    }
}
