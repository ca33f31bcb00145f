/*
 * Keeps one active encounter configuration bundle (unit templates, lineups, encounters and knobs)
 * and answers lookups, previews and battle assembly from three case-insensitive indexes that
 * RebuildIndexes derives from that bundle. The data starts as a built-in sample bundle or a JSON
 * seed file, and companion *_encounters.json files are merged into it by ID. Hot reload,
 * visual-editor upserts and rollback each swap the active bundle and record versions in a history
 * map. All mutable state is read and changed under one lock, and every swap ends with an index
 * rebuild so lookups match the active bundle. Skill references are checked by
 * ValidateFormalSkillReference for diff previews, health checks and upserts, while level scaling
 * and battle snapshots are computed by EncounterSixLayerCalculator using knobs read from the
 * active bundle.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Lordemex.SharedLogic.BattleProcess.Entities;
using Lordemex.SharedLogic.Interoperability;
using Lordemex.SharedLogic.ConfigRelease;
using System;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>
/// 第7层：EncounterV2 敌群/AI 配置热加载域 IVersionedConfigDomain。
/// 支持：内置样板种子包；JSON 种子文件加载与 companion 场次合并；版本历史、热加载与回滚；
/// 技能引用健康检查；可视化编辑器装配场次与多等级血量预览。
/// </summary>
public sealed class EncounterConfigDomainV2 : IVersionedConfigDomain
{
    /// <summary>
    /// Returned by DomainKey and stamped on every hot-reload result, diff preview and health report
    /// this domain produces.
    /// </summary>
    public const string DomainKeyConst = "encounters";
    /// <summary>
    /// The first read of Default builds the built-in bundle merged with the companion files, then
    /// LoadFromSeedFiles replaces it when the main seed file exists and holds at least one
    /// encounter. Lazy&lt;T&gt; with a factory runs it once, even when threads race.
    /// </summary>
    private static readonly Lazy<EncounterConfigDomainV2> LazyDefault = new(() =>
    {
        var d = new EncounterConfigDomainV2();
        d.LoadFromSeedFiles();
        return d;
    });

    public static EncounterConfigDomainV2 Default => LazyDefault.Value;

    public string DomainKey => DomainKeyConst;

    public string DisplayName => "敌群与AI配置域 (EncounterV2)";

    /// <summary>
    /// One lock guards _activeBundle, _versionHistory and the three index dictionaries; every
    /// public member that touches them takes it.
    /// </summary>
    private readonly object _sync = new();
    /// <summary>
    /// True only when the constructor got no bundle. It turns on the re-merge of companion files on
    /// lookup misses in TryGetEncounter and TryResolveBossTemplate.
    /// </summary>
    private readonly bool _autoSyncCompanionSeeds;
    /// <summary>
    /// Maps a version name to its bundle. Keys ignore case, so "V1.0.2" and "v1.0.2" are the same
    /// entry, and storing an existing name replaces the bundle kept under it.
    /// </summary>
    private readonly Dictionary<string, EncounterV2SeedBundle> _versionHistory = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Replaced as a whole by RebuildIndexes rather than edited in place, so a copy handed out by
    /// the properties below keeps its entries after a reload.
    /// </summary>
    private Dictionary<string, UnitTemplateV2> _unitTemplates = new(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, EncounterLineupTemplateV2> _lineups = new(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, EncounterDefV2> _encounters = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Filled on the first call to IsBasePassiveBonusSkill and never refreshed for this instance.
    /// </summary>
    private HashSet<string>? _cachedBasePassiveSkills;
    /// <summary>
    /// Assigned in the constructor before any member can read it.
    /// </summary>
    private EncounterV2SeedBundle _activeBundle = null!;

    /// <summary>
    /// 外部技能校验器钩子（由 Services 层在启动时注入 PassiveSkillConfigLoader 的判定委托）。
    /// 为 null 时退回内置 <see cref="IsBasePassiveBonusSkill"/> 的行为；非破坏性追加。
    /// 设计：SharedLogic 不依赖 Services 项目（避免循环），故以可选委托接线。
    /// </summary>
    public Func<string, bool>? ExternalPassiveSkillValidator { get; set; }

    /// <summary>
    /// A supplied bundle is used as given, with no companion merge and auto-sync off. A null bundle
    /// gets the built-in sample plus every companion file. In both cases the starting version is
    /// recorded in history so a later rollback can return to it.
    /// </summary>
    public EncounterConfigDomainV2(EncounterV2SeedBundle? initialBundle = null)
    {
        _autoSyncCompanionSeeds = initialBundle is null;
        _activeBundle = initialBundle ?? BuildBuiltinSeedBundle();
        if (initialBundle is null)
        {
            MergeAllCompanionEncounterSeeds(_activeBundle);
        }
        RebuildIndexes(_activeBundle);
        _versionHistory[_activeBundle.Version] = _activeBundle;
    }

    public string CurrentVersion
    {
        get
        {
            lock (_sync)
            {
                return _activeBundle.Version;
            }
        }
    }

    /// <summary>
    /// Built fresh from the active knobs on each read. Absent keys fall back to 1.0 for the four
    /// multipliers and 0.05 for the spawn chance.
    /// </summary>
    public GlobalEncounterOpsKnobs CurrentOpsKnobs
    {
        get
        {
            lock (_sync)
            {
                return BuildOpsKnobs(_activeBundle.Knobs);
            }
        }
    }

    /// <summary>
    /// Returns a new dictionary under the lock, so callers can enumerate it without holding the
    /// lock and later reloads do not change its entries. The template objects themselves are
    /// shared, not cloned.
    /// </summary>
    public IReadOnlyDictionary<string, UnitTemplateV2> UnitTemplates
    {
        get
        {
            lock (_sync)
            {
                return new Dictionary<string, UnitTemplateV2>(_unitTemplates, StringComparer.OrdinalIgnoreCase);
            }
        }
    }

    public IReadOnlyDictionary<string, EncounterLineupTemplateV2> Lineups
    {
        get
        {
            lock (_sync)
            {
                return new Dictionary<string, EncounterLineupTemplateV2>(_lineups, StringComparer.OrdinalIgnoreCase);
            }
        }
    }

    public IReadOnlyDictionary<string, EncounterDefV2> Encounters
    {
        get
        {
            lock (_sync)
            {
                return new Dictionary<string, EncounterDefV2>(_encounters, StringComparer.OrdinalIgnoreCase);
            }
        }
    }

    /// <summary>
    /// Reloads the static archetype-curve and Gambit profile seeds first, even when the encounter
    /// file turns out to be absent. A path that cannot be found leaves the active bundle untouched.
    /// A file that deserializes to null or to zero encounters is also ignored. Malformed JSON
    /// throws JsonException out of this method.
    /// </summary>
    public void LoadFromSeedFiles(string? seedRelativePath = null)
    {
        // 重载流派属性曲线静态种子缓存，确保数据实时生效
        DuguArchetypeStatCurve.LoadSeedDefinitions(null);
        // 同步重载 Gambit AI 规则静态种子
        GambitRuleEvaluator.LoadSeedProfiles(null);
        // A custom path is used exactly as passed; only a blank one falls back to the main seed
        // file.
        string relative = string.IsNullOrWhiteSpace(seedRelativePath)
            ? "data/json/encounters_v2/encounters_seed.json"
            : seedRelativePath;
        // A path that exists relative to the working directory wins; otherwise DataPathResolver
        // turns the relative path into the data-folder location.
        string path = File.Exists(relative) ? relative : DataPathResolver.ResolveExistingDataFile(relative);
        if (!File.Exists(path))
        {
            return;
        }

        // Reading and parsing happen outside the lock; only the swap below needs it.
        string json = File.ReadAllText(path);
        var loaded = JsonSerializer.Deserialize<EncounterV2SeedBundle>(json);
        if (loaded is not null && loaded.Encounters.Count > 0)
        {
            // Companion files are merged only when the default path is used. An explicit path
            // loads that one file on its own.
            if (string.IsNullOrWhiteSpace(seedRelativePath))
            {
                MergeAllCompanionEncounterSeeds(loaded);
            }

            lock (_sync)
            {
                // The loaded bundle becomes active without the previous bundle being re-stored
                // here. If its Version matches an existing history key, that entry is overwritten.
                _activeBundle = loaded;
                RebuildIndexes(_activeBundle);
                _versionHistory[_activeBundle.Version] = _activeBundle;
            }
        }
    }

    /// <summary>
    /// 合并主种子包外的独立 companion 场次文件（如 zhuagui_encounters.json）；
    /// 避免主包 encounters_seed.json 与 companion 双轨漂移。
    /// 按 UnitTemplateId / LineupId / EncounterId 去重，仅追加或覆盖同 ID。
    /// </summary>
    private static void MergeAllCompanionEncounterSeeds(EncounterV2SeedBundle targetBundle)
    {
        // These files are merged first, in this order. A later file overrides an earlier one for
        // the same unit template, lineup or encounter ID.
        string[] companionCandidates =
        [
            "data/json/encounters_v2/zhuagui_encounters.json",
            "data/json/encounters_v2/s3_daily_encounters.json",
            "data/json/encounters_v2/s3_weekly_encounters.json",
            "data/json/encounters_v2/s3_story_gate_encounters.json",
            "data/json/encounters_v2/s4_wish_escort_encounters.json",
            "data/json/encounters_v2/s4_hardcore_encounters.json",
            "data/json/encounters_v2/s4_extraction_encounters.json",
            "data/json/encounters_v2/s4_worldboss_encounters.json",
        ];

        foreach (string candidate in companionCandidates)
        {
            TryMergeCompanionSeedFile(targetBundle, candidate);
        }

        // 动态纳入目录内其余 *_encounters.json 扩容包（按文件名排序合并）
        try
        {
            // The scan uses the folder that holds the resolved main seed file. Files from the
            // fixed list also match the pattern and are merged again here, so for an ID defined in
            // several files the last one in sorted file-name order decides. For example,
            // "zz_gm_assembled_encounters.json" sorts after "zhuagui_encounters.json", so the
            // overlay written by the editor wins. The main "encounters_seed.json" does not end in
            // "_encounters.json" and is not picked up.
            string resolvedBase = DataPathResolver.ResolveExistingDataFile("data/json/encounters_v2/encounters_seed.json");
            string? dir = Path.GetDirectoryName(resolvedBase);
            if (!string.IsNullOrWhiteSpace(dir) && Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir, "*_encounters.json", SearchOption.TopDirectoryOnly)
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    string fileName = Path.GetFileName(file);
                    // Rebuilds a relative path from the bare file name so
                    // TryMergeCompanionSeedFile resolves it the same way as the fixed list.
                    TryMergeCompanionSeedFile(targetBundle, $"data/json/encounters_v2/{fileName}");
                }
            }
        }
        catch
        {
            // 安全容错：目录枚举失败不影响既有合并逻辑
        }
    }

    /// <summary>
    /// Merges one file into targetBundle in place. For each of the three lists it indexes the
    /// target by ID, replaces an entry with the same ID at its position, and appends an entry with
    /// a new ID. Companion entries with blank IDs are skipped. A read or parse error drops the file
    /// silently, and earlier merges stay applied.
    /// </summary>
    private static void TryMergeCompanionSeedFile(EncounterV2SeedBundle targetBundle, string companionRelativePath)
    {
        try
        {
            string path = File.Exists(companionRelativePath) ? companionRelativePath : DataPathResolver.ResolveExistingDataFile(companionRelativePath);
            if (!File.Exists(path)) return;

            string json = File.ReadAllText(path);
            var companion = JsonSerializer.Deserialize<EncounterV2SeedBundle>(json);
            if (companion is null) return;

            // 1) UnitTemplates (按 UnitTemplateId 追加或覆盖)
            var templateIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            // When the target already holds the same ID twice, the index keeps the later position.
            // For example, "A" at positions 0 and 3 maps to 3, so a companion "A" replaces
            // position 3 and position 0 stays as it was.
            for (int i = 0; i < targetBundle.UnitTemplates.Count; i++) templateIndex[targetBundle.UnitTemplates[i].UnitTemplateId] = i;
            foreach (UnitTemplateV2? u in companion.UnitTemplates)
            {
                if (string.IsNullOrWhiteSpace(u.UnitTemplateId)) continue;
                // A new ID is added to the index as it is appended, so a second copy of that ID
                // further down the same file replaces the first instead of adding another entry.
                if (templateIndex.TryGetValue(u.UnitTemplateId, out int idx)) targetBundle.UnitTemplates[idx] = u;
                else { templateIndex[u.UnitTemplateId] = targetBundle.UnitTemplates.Count; targetBundle.UnitTemplates.Add(u); }
            }

            // 2) Lineups (按 LineupId 追加或覆盖)
            var lineupIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < targetBundle.Lineups.Count; i++) lineupIndex[targetBundle.Lineups[i].LineupId] = i;
            foreach (EncounterLineupTemplateV2? l in companion.Lineups)
            {
                if (string.IsNullOrWhiteSpace(l.LineupId)) continue;
                if (lineupIndex.TryGetValue(l.LineupId, out int idx)) targetBundle.Lineups[idx] = l;
                else { lineupIndex[l.LineupId] = targetBundle.Lineups.Count; targetBundle.Lineups.Add(l); }
            }

            // 3) Encounters (按 EncounterId 追加或覆盖)
            var encIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < targetBundle.Encounters.Count; i++) encIndex[targetBundle.Encounters[i].EncounterId] = i;
            foreach (EncounterDefV2? e in companion.Encounters)
            {
                if (string.IsNullOrWhiteSpace(e.EncounterId)) continue;
                if (encIndex.TryGetValue(e.EncounterId, out int idx)) targetBundle.Encounters[idx] = e;
                else { encIndex[e.EncounterId] = targetBundle.Encounters.Count; targetBundle.Encounters.Add(e); }
            }
        }
        catch
        {
            // 安全容错：独立 companion 种子缺失/解析失败时忽略（不影响主包）
        }
    }

    // ================== IVersionedConfigDomain 实现 ==================

    public IReadOnlyList<KnobDescriptor> GetKnobs()
    {
        // Describes the five operator knobs with their current values, read from the active bundle
        // or taken as defaults. Multiplier ranges are 0.1–10, except speed at 0.1–5. The spawn
        // chance runs from 0 to 1. The group and unit labels are plain display text.
        lock (_sync)
        {
            var list = new List<KnobDescriptor>
            {
                new(
                    "global_monster_hp_mult",
                    "全局怪物气血倍率",
                    "第6层运营全局气血旋钮，作用于全部 EncounterV2 敌方单位最终气血上限",
                    KnobValueType.Float,
                    GetKnobOrDefault("global_monster_hp_mult", 1.0),
                    0.1, 10.0, false, "敌群6层全局乘区", "倍"),
                new(
                    "global_monster_damage_mult",
                    "全局怪物伤害倍率",
                    "第6层运营全局伤害旋钮，作用于全部 EncounterV2 敌方单位物伤与法伤",
                    KnobValueType.Float,
                    GetKnobOrDefault("global_monster_damage_mult", 1.0),
                    0.1, 10.0, false, "敌群6层全局乘区", "倍"),
                new(
                    "global_monster_speed_mult",
                    "全局怪物速度倍率",
                    "第6层运营全局速度旋钮，调节怪物出手先后顺序",
                    KnobValueType.Float,
                    GetKnobOrDefault("global_monster_speed_mult", 1.0),
                    0.1, 5.0, false, "敌群6层全局乘区", "倍"),
                new(
                    "global_monster_defense_mult",
                    "全局怪物双防倍率",
                    "第6层运营全局物防/法防旋钮",
                    KnobValueType.Float,
                    GetKnobOrDefault("global_monster_defense_mult", 1.0),
                    0.1, 10.0, false, "敌群6层全局乘区", "倍"),
                new(
                    "fengyao_child_spawn_chance",
                    "封妖幼童(保护单位)出现率",
                    "远古封妖战斗中刷出“被封印的幼童”(NeutralProtected)的概率，默认 0.05 (5%)",
                    KnobValueType.Percent,
                    GetKnobOrDefault("fengyao_child_spawn_chance", 0.05),
                    0.0, 1.0, false, "特殊事件概率", "%")
            };

            return list;
        }
    }

    /// <summary>
    /// Compares a draft against the active bundle without changing anything. It reports knob
    /// changes, list-size changes, new or re-scaled encounters, and new units or units with changed
    /// skills. Skill references that fail validation go to warnings. Lineup contents, removed
    /// entries and removed knobs are not itemised.
    /// </summary>
    public ConfigDiffPreview PreviewDiff(string draftJson)
    {
        if (string.IsNullOrWhiteSpace(draftJson))
        {
            throw new ArgumentException("draftJson 不能为空", nameof(draftJson));
        }

        // Malformed JSON throws JsonException; the literal "null" deserializes to null and becomes
        // InvalidOperationException.
        var draft = JsonSerializer.Deserialize<EncounterV2SeedBundle>(draftJson)
                    ?? throw new InvalidOperationException("无法解析 EncounterV2SeedBundle JSON");

        lock (_sync)
        {
            var diff = new List<string>();
            var warnings = new List<string>();

            // Only keys present in the draft are compared. A key absent from the active bundle is
            // compared against 1.0; for example, a draft value of 1.2 for a new key gives "1.000
            // -> 1.200".
            foreach ((string key, double newVal) in draft.Knobs)
            {
                double oldVal = _activeBundle.Knobs.TryGetValue(key, out double val) ? val : 1.0;
                // A 1e-6 tolerance keeps floating-point noise from being reported as a change.
                if (Math.Abs(newVal - oldVal) > 0.000001)
                {
                    diff.Add($"旋钮 [{key}]: {oldVal:F3} -> {newVal:F3}");
                }
            }

            if (draft.UnitTemplates.Count != _activeBundle.UnitTemplates.Count)
            {
                diff.Add($"单位模板数量: {_activeBundle.UnitTemplates.Count} -> {draft.UnitTemplates.Count}");
            }

            if (draft.Lineups.Count != _activeBundle.Lineups.Count)
            {
                diff.Add($"阵容模板数量: {_activeBundle.Lineups.Count} -> {draft.Lineups.Count}");
            }

            if (draft.Encounters.Count != _activeBundle.Encounters.Count)
            {
                diff.Add($"敌群定义数量: {_activeBundle.Encounters.Count} -> {draft.Encounters.Count}");
            }

            foreach (EncounterDefV2? draftEnc in draft.Encounters)
            {
                // Looked up in the active index, which ignores case, so "boss.A" in the draft
                // matches an active "Boss.a" as a modification rather than an addition.
                if (!_encounters.TryGetValue(draftEnc.EncounterId, out EncounterDefV2? oldEnc))
                {
                    diff.Add($"新增敌群 [{draftEnc.EncounterId}] ({draftEnc.DisplayName})");
                    continue;
                }

                // Only the difficulty multiplier and the scaling mode are compared; other
                // encounter fields can change without a diff line.
                if (Math.Abs(oldEnc.DifficultyMultiplier - draftEnc.DifficultyMultiplier) > 0.000001 ||
                    oldEnc.ScalingMode != draftEnc.ScalingMode)
                {
                    diff.Add($"修改敌群 [{draftEnc.EncounterId}]: 缩放={oldEnc.ScalingMode}->{draftEnc.ScalingMode}, 难度倍率={oldEnc.DifficultyMultiplier:F2}->{draftEnc.DifficultyMultiplier:F2}");
                }
            }

            foreach (UnitTemplateV2? draftUnit in draft.UnitTemplates)
            {
                if (!_unitTemplates.TryGetValue(draftUnit.UnitTemplateId, out UnitTemplateV2? oldUnit))
                {
                    diff.Add($"新增单位模板 [{draftUnit.UnitTemplateId}] ({draftUnit.DisplayName})");
                }
                else
                {
                    // SequenceEqual is ordinal and order-sensitive, so reordering the same skills
                    // is reported as a change.
                    if (!oldUnit.SkillIds.SequenceEqual(draftUnit.SkillIds))
                    {
                        diff.Add($"单位模板 [{draftUnit.UnitTemplateId}] 技能变更: [{string.Join(",", oldUnit.SkillIds)}] -> [{string.Join(",", draftUnit.SkillIds)}]");
                    }
                }

                // Every draft unit is validated, including units that did not change, so
                // pre-existing bad references also show up as warnings.
                foreach (string skillId in draftUnit.SkillIds)
                {
                    if (!ValidateFormalSkillReference(skillId, out string reason))
                    {
                        warnings.Add($"单位模板 [{draftUnit.UnitTemplateId}]: {reason}");
                    }
                }
            }

            string summary = diff.Count == 0
                ? "无实质配置变更"
                : $"共检测到 {diff.Count} 处敌群配置变更（将在新开战斗生效，已开战斗保持原快照隔离）";

            // The validity flag depends only on warnings; a draft with many diffs and no bad
            // skills is still reported valid.
            return new ConfigDiffPreview(
                DomainKey,
                _activeBundle.Version,
                warnings.Count == 0,
                summary,
                diff,
                warnings);
        }
    }

    /// <summary>
    /// Parsing happens before the lock, so bad JSON leaves state untouched. The draft's indexes are
    /// built before it becomes active, and if that build throws, the active bundle's indexes are
    /// rebuilt and the exception is rethrown with the active bundle unchanged. The result is
    /// produced synchronously.
    /// </summary>
    public ValueTask<ConfigHotReloadResult> ApplyHotReloadAsync(
        string draftJson,
        string operatorName,
        CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(draftJson))
        {
            throw new ArgumentException("draftJson 不能为空", nameof(draftJson));
        }

        var draft = JsonSerializer.Deserialize<EncounterV2SeedBundle>(draftJson)
                    ?? throw new InvalidOperationException("无法解析 EncounterV2SeedBundle JSON");

        lock (_sync)
        {
            string previousVersion = _activeBundle.Version;
            // A blank version or one equal to the active version gets an automatic name from the
            // history count. With history {v1.0.0}, the next name is v1.0.1. An automatic name
            // skips any name already in history.
            string nextVersion = string.IsNullOrWhiteSpace(draft.Version) || draft.Version == _activeBundle.Version
                ? NextFreeAutoVersion(_versionHistory.Count)
                : draft.Version;

            // A record `with` copy changes only Version; the lists are the draft's own lists.
            var finalizedBundle = draft with { Version = nextVersion };
            // MergeMissingCompanionSeeds can replace _activeBundle without touching history, so
            // re-storing it here keeps the history entry equal to what was actually active.
            _versionHistory[previousVersion] = _activeBundle;
            try
            {
                // RebuildIndexes throws ArgumentException on IDs that differ only in case, such as
                // "A" and "a", because the dictionaries ignore case.
                RebuildIndexes(finalizedBundle);
            }
            catch
            {
                // RebuildIndexes may already have replaced some indexes before it threw, so they
                // are rebuilt from the still-active bundle.
                RebuildIndexes(_activeBundle);
                throw;
            }
            _activeBundle = finalizedBundle;
            _versionHistory[nextVersion] = finalizedBundle;

            // A blank operator name is recorded as "system".
            return ValueTask.FromResult(new ConfigHotReloadResult(
                true,
                DomainKey,
                previousVersion,
                nextVersion,
                string.IsNullOrWhiteSpace(operatorName) ? "system" : operatorName,
                DateTimeOffset.UtcNow));
        }
    }

    /// <summary>
    /// The target version is found ignoring case, and an unknown one throws KeyNotFoundException.
    /// The stored bundle becomes active and the indexes are rebuilt from it; history is left as it
    /// is. Rolling back to the current version only rebuilds the indexes.
    /// </summary>
    public ValueTask<ConfigHotReloadResult> RollbackAsync(string targetVersion, CancellationToken ct = default)
    {
        lock (_sync)
        {
            if (!_versionHistory.TryGetValue(targetVersion, out EncounterV2SeedBundle? target))
            {
                throw new KeyNotFoundException($"未找到可回滚的历史版本 [{targetVersion}]");
            }

            string current = _activeBundle.Version;
            _activeBundle = target;
            RebuildIndexes(_activeBundle);
            return ValueTask.FromResult(new ConfigHotReloadResult(
                true,
                DomainKey,
                current,
                _activeBundle.Version,
                "rollback",
                DateTimeOffset.UtcNow));
        }
    }

    /// <summary>
    /// Runs three reference checks over the active indexes and the global Gambit profiles:
    /// unit-template skills, skill actions in Gambit rules, and encounter-to-lineup links. Every
    /// issue is raised with the same final flag, true.
    /// </summary>
    public HealthCheckReport CheckHealth()
    {
        lock (_sync)
        {
            var issues = new List<HealthCheckIssue>();

            foreach (UnitTemplateV2 unit in _unitTemplates.Values)
            {
                foreach (string skill in unit.SkillIds)
                {
                    if (!ValidateFormalSkillReference(skill, out string reason))
                    {
                        // Only a "-test" substring picks the stub code. A skill rejected for
                        // ending in "_test" is reported as EN_SKILL_NOT_FOUND.
                        string blockerCode = skill.Contains("-test", StringComparison.OrdinalIgnoreCase) ? "EN_TEST_STUB_SKILL" : "EN_SKILL_NOT_FOUND";
                        issues.Add(new HealthCheckIssue(
                            HealthDimension.EncounterSkillsValid,
                            blockerCode,
                            $"单位模板 [{unit.UnitTemplateId}]: {reason}",
                            skill,
                            true));
                    }
                }
            }

            // Profiles come from GambitRuleEvaluator's static registry, not from the active
            // bundle, so a hot reload of encounters does not change this part of the report.
            foreach (GambitProfile profile in GambitRuleEvaluator.AllProfiles.Values)
            {
                foreach (GambitRule rule in profile.Rules)
                {
                    // Only skill-type actions with a non-blank skill ID are checked; other action
                    // types are skipped.
                    if (rule.Action.ActionType == GambitActionType.Skill && !string.IsNullOrWhiteSpace(rule.Action.SkillId))
                    {
                        if (!ValidateFormalSkillReference(rule.Action.SkillId, out string reason))
                        {
                            string blockerCode = rule.Action.SkillId.Contains("-test", StringComparison.OrdinalIgnoreCase) ? "EN_TEST_STUB_SKILL" : "EN_SKILL_NOT_FOUND";
                            issues.Add(new HealthCheckIssue(
                                HealthDimension.EncounterSkillsValid,
                                blockerCode,
                                $"Gambit [{profile.ProfileId}/{rule.RuleId}]: {reason}",
                                rule.Action.SkillId,
                                true));
                        }
                    }
                }
            }

            // A missing lineup is filed under the EncounterSkillsValid dimension as well.
            foreach (EncounterDefV2 encount in _encounters.Values)
            {
                if (!_lineups.ContainsKey(encount.LineupId))
                {
                    issues.Add(new HealthCheckIssue(
                        HealthDimension.EncounterSkillsValid,
                        "EN_LINEUP_MISSING",
                        $"敌群 [{encount.EncounterId}] 引用了不存在的阵容模板 [{encount.LineupId}]",
                        encount.LineupId,
                        true));
                }
            }

            return new HealthCheckReport(DomainKey, _activeBundle.Version, issues);
        }
    }

    /// <summary>
    /// 校验正式技能引用（同时允许正式技能名、正式技能 ID、以及宠物自带被动技能）。
    /// 非破坏性通用化：解析原始标识 → 命中 SkillDefinitionV4Registry / SkillIds 常量 /
    /// 基础被动加成表 → 视为合法；维持原有「-test 桩技能一律拒绝」红灯。
    /// </summary>
    public bool ValidateFormalSkillReference(string rawSkillId, out string reasonZh)
    {
        reasonZh = string.Empty;
        if (string.IsNullOrWhiteSpace(rawSkillId))
        {
            reasonZh = "技能 ID 为空";
            return false;
        }

        // The trimmed input drives the stub check and the numeric parse; for example, " 1203 "
        // parses as 1203.
        string trimmed = rawSkillId.Trim();

        // 1. 严禁任何测试桩（-test / _test）挂在敌群或单位模板上（按原始输入判定）
        if (trimmed.Contains("-test", StringComparison.OrdinalIgnoreCase) ||
            trimmed.EndsWith("_test", StringComparison.OrdinalIgnoreCase))
        {
            // "-test" is rejected anywhere in the ID but "_test" only at the end: "fire_test"
            // fails here, while "test_fire" passes on to the lookups.
            reasonZh = $"严禁敌群挂载测试桩技能 [{trimmed}]（触发 -test 红灯拦截）";
            return false;
        }

        // Every name-based check below uses this resolved name, while the numeric check uses the
        // trimmed input.
        string skillName = EncounterSixLayerCalculator.ResolveSkillChineseName(trimmed);

        // 1.5 严禁任何测试桩挂在敌群上（按解析名判定，覆盖数字 ID 解析出 xx-test 的情形）
        if (skillName.Contains("-test", StringComparison.OrdinalIgnoreCase))
        {
            reasonZh = $"严禁敌群挂载测试桩技能 [{skillName}]（触发 -test 红灯拦截）";
            return false;
        }

        // 2. 白名单：普通攻击
        if (skillName == "普通攻击") return true;

        // 3. 已注册的 V4 技能定义
        if (SharedLogic.BattleProcess.SchemaV4.Skill.SkillDefinitionV4Registry.Get(skillName) is not null) return true;

        // 4. 正式技能常量：数字 ID / 常量名 / 解析名命中 SkillIds 即视为正式技能（含宠物自带被动常量）
        if (int.TryParse(trimmed, out int numericId) &&
            (SharedLogic.BattleProcess.SchemaV4.Skill.SkillIds.All.ContainsKey(numericId) ||
             SkillIdsConstIds.Value.Contains(numericId)))
        {
            return true;
        }
        // Passes when the resolved name is a SkillIds.All value or the identifier of an int
        // constant on SkillIds, both compared ordinally.
        if (SharedLogic.BattleProcess.SchemaV4.Skill.SkillIds.All.Values.Contains(skillName, StringComparer.Ordinal) ||
            SkillIdsConstNames.Value.Contains(skillName))
        {
            return true;
        }

        // 5. 全量技能文本目录：仅当解析出的标识真实出现在目录中（编号大于 0）才放行
        if (SharedLogic.BattleProcess.SchemaV4.Skill.SkillCatalogTextRegistry.TryGetId(skillName, out int catalogId) && catalogId > 0)
        {
            return true;
        }

        // 6. 基础被动加成子技能放行（robustness）：内置表 + 外置技能库被动项（钩子）
        if (IsBasePassiveBonusSkill(skillName)) return true;
        if (ExternalPassiveSkillValidator is not null && ExternalPassiveSkillValidator(skillName)) return true;

        // 7. 状态视觉注册表中已登记的名称同样放行
        if (SharedLogic.BattleProcess.SchemaV4.StatusVisual.StatusVisualV4Registry.Get(skillName) is not null) return true;

        // The failure message carries both the raw input and the resolved name, so operators can
        // see how the ID was resolved.
        reasonZh = $"技能 [{trimmed}]（解析名: {skillName}）未在正式 SkillDefinitionV4Registry / SkillIds / 基础被动表中注册";
        return false;
    }



    /// <summary>
    /// A miss in default-seed mode re-reads companion files from disk and rebuilds indexes while
    /// holding the lock. Each lookup of an unknown ID therefore does file I/O, and entries missing
    /// from the active bundle are added to a copy of it without a new version.
    /// </summary>
    public bool TryGetEncounter(string encounterId, out EncounterDefV2 encounter)
    {
        lock (_sync)
        {
            // The hit path ignores case and does no I/O.
            if (_encounters.TryGetValue(encounterId, out encounter!))
            {
                return true;
            }
            // 未命中时若为默认种子模式，则重新合并 companion 种子并重建索引后再查一次
            if (_autoSyncCompanionSeeds)
            {
                // The re-merge adds only IDs absent from the indexes, so an encounter already in
                // memory keeps its old content even if the file on disk changed.
                MergeMissingCompanionSeeds();
                return _encounters.TryGetValue(encounterId, out encounter!);
            }
            return false;
        }
    }

    /// <summary>
    /// Probes upward from start until a free name appears; for example, a history count of 3 with
    /// "v1.0.3" already taken yields "v1.0.4".
    /// </summary>
    private string NextFreeAutoVersion(int start)
    {
        int n = start;
        while (_versionHistory.ContainsKey($"v1.0.{n}")) n++;
        return $"v1.0.{n}";
    }

    /// <summary>
    /// The caller must hold _sync. Companion files are merged into an empty clone. Only entries
    /// whose IDs are absent from the current indexes are appended, and the indexes are then
    /// rebuilt. Version and history stay as they are.
    /// </summary>
    private void MergeMissingCompanionSeeds()
    {
        // The `with` copy keeps the active Version and Knobs but gets fresh empty lists, so the
        // merge cannot write into the active bundle's lists.
        var disk = _activeBundle with { UnitTemplates = new List<UnitTemplateV2>(), Lineups = new List<EncounterLineupTemplateV2>(), Encounters = new List<EncounterDefV2>() };
        MergeAllCompanionEncounterSeeds(disk);
        var units = new List<UnitTemplateV2>(_activeBundle.UnitTemplates);
        // Filtering uses the indexes from before this merge; the disk set is already deduplicated
        // by ID, so each new ID is appended once.
        units.AddRange(disk.UnitTemplates.Where(u => !_unitTemplates.ContainsKey(u.UnitTemplateId)));
        var lineups = new List<EncounterLineupTemplateV2>(_activeBundle.Lineups);
        lineups.AddRange(disk.Lineups.Where(l => !_lineups.ContainsKey(l.LineupId)));
        var encounters = new List<EncounterDefV2>(_activeBundle.Encounters);
        encounters.AddRange(disk.Encounters.Where(e => !_encounters.ContainsKey(e.EncounterId)));
        _activeBundle = _activeBundle with { UnitTemplates = units, Lineups = lineups, Encounters = encounters };
        RebuildIndexes(_activeBundle);
    }

    /// <summary>
    /// Unlike TryGetEncounter, a miss here does not re-merge companion files.
    /// </summary>
    public bool TryGetLineup(string lineupId, out EncounterLineupTemplateV2 lineup)
    {
        lock (_sync)
        {
            return _lineups.TryGetValue(lineupId, out lineup!);
        }
    }

    public bool TryGetUnitTemplate(string unitTemplateId, out UnitTemplateV2 unitTemplate)
    {
        lock (_sync)
        {
            return _unitTemplates.TryGetValue(unitTemplateId, out unitTemplate!);
        }
    }

    /// <summary>
    /// 主线 PVE：取 Boss 槽位模板（挂宠法则用）。
    /// </summary>
    public bool TryResolveBossTemplate(string encounterId, out EncounterDefV2 encounter, out UnitTemplateV2 bossTemplate)
    {
        encounter = null!;
        bossTemplate = null!;

        // A blank ID returns false before the lock and before any companion re-merge.
        if (string.IsNullOrWhiteSpace(encounterId)) return false;

        lock (_sync)
        {
            // Companion files are re-merged only on a miss and only in auto-sync mode.
            if (!_encounters.TryGetValue(encounterId, out EncounterDefV2? enc) && _autoSyncCompanionSeeds)
            {
                // 场次可能来自 companion 种子，重新合并并同步索引
                MergeMissingCompanionSeeds();
                _encounters.TryGetValue(encounterId, out enc);
            }
            if (enc is null) return false;
            encounter = enc;

            // A lineup with no slots has no boss to pick, so it counts as not found.
            if (!_lineups.TryGetValue(enc.LineupId, out EncounterLineupTemplateV2? lineup) || lineup.Slots.Count == 0)
            {
                return false;
            }

            // For example, slots with indexes 3, 1, 2 and no Boss role resolve to slot 1.
            EncounterLineupSlotV2? bossSlot = lineup.Slots.FirstOrDefault(s => s.Role == SlotRole.Boss)
                ?? lineup.Slots.OrderBy(s => s.SlotIndex).FirstOrDefault();
            if (bossSlot is null || string.IsNullOrWhiteSpace(bossSlot.UnitTemplateId))
            {
                return false;
            }

            return _unitTemplates.TryGetValue(bossSlot.UnitTemplateId, out bossTemplate!);
        }
    }

    /// <summary>
    /// 获取所有当前已注册的合法正式技能建议列表，包含普通攻击、SkillIds 常量表技能名、基础被动表技能，
    /// 以及已注册单位模板自带技能的解析名。
    /// </summary>
    public IReadOnlyList<string> GetFormalSkillSuggestions()
    {
        var suggestions = new HashSet<string>(StringComparer.Ordinal)
        {
            "普通攻击"
        };

        // 1. 添加常量表中的技能名称
        foreach (string val in SharedLogic.BattleProcess.SchemaV4.Skill.SkillIds.All.Values)
        {
            if (!string.IsNullOrWhiteSpace(val) && !val.Contains("-test", StringComparison.OrdinalIgnoreCase))
            {
                suggestions.Add(val);
            }
        }
        foreach (string val in SkillIdsConstNames.Value)
        {
            if (!string.IsNullOrWhiteSpace(val) && !val.Contains("-test", StringComparison.OrdinalIgnoreCase))
            {
                suggestions.Add(val);
            }
        }

        // 2. 添加基础被动表中的技能名称
        _ = IsBasePassiveBonusSkill("十方无敌"); // 强制触发缓存加载
        if (_cachedBasePassiveSkills is not null)
        {
            foreach (string val in _cachedBasePassiveSkills)
            {
                if (!val.Contains("-test", StringComparison.OrdinalIgnoreCase))
                {
                    suggestions.Add(val);
                }
            }
        }

        string nm;
        // 3. 添加自定义单位模板自带技能
        lock (_sync)
        {
            foreach (UnitTemplateV2 template in _unitTemplates.Values)
            {
                foreach (string sk in template.SkillIds)
                {
                    nm = EncounterSixLayerCalculator.ResolveSkillChineseName(sk);
                    if (!string.IsNullOrWhiteSpace(nm) && !nm.Contains("-test", StringComparison.OrdinalIgnoreCase))
                    {
                        suggestions.Add(nm);
                    }
                }
            }
        }

        // 压成排序后的不可变安全集合
        return suggestions.OrderBy(x => x, StringComparer.Ordinal).ToArray();
    }

    /// <summary>
    /// 【技术顾问规范】：将可视化编辑器组装好的敌群定义、阵容模板与怪物模板热插拔至正式种子包中。
    /// 能够自动执行正式技能合法性校验（严格拦截通用桩技能 -test），并在持久化模式下静默落盘（zz_gm_assembled_encounters.json）。
    /// </summary>
    /// <param name="encounter">敌群定义</param>
    /// <param name="lineup">阵容模板</param>
    /// <param name="unitTemplates">本阵容包含的怪物单位模板列表</param>
    /// <param name="operatorName">操作人名字</param>
    /// <param name="persistCompanionFile">是否写入沉淀到 *_encounters.json 持久化种子包文件（可选）</param>
    public ConfigHotReloadResult UpsertAssembledEncounter(
        EncounterDefV2 encounter,
        EncounterLineupTemplateV2 lineup,
        IReadOnlyList<UnitTemplateV2> unitTemplates,
        string operatorName = "gm_assembler",
        bool persistCompanionFile = true)
    {
        ArgumentNullException.ThrowIfNull(encounter);
        ArgumentNullException.ThrowIfNull(lineup);

        if (string.IsNullOrWhiteSpace(encounter.EncounterId))
        {
            return new ConfigHotReloadResult(false, DomainKey, CurrentVersion, CurrentVersion, operatorName, DateTimeOffset.UtcNow, "敌群 ID (EncounterId) 不能为空");
        }

        if (string.IsNullOrWhiteSpace(lineup.LineupId))
        {
            return new ConfigHotReloadResult(false, DomainKey, CurrentVersion, CurrentVersion, operatorName, DateTimeOffset.UtcNow, "阵容 ID (LineupId) 不能为空");
        }

        // A null list is treated as no templates, so the lineup must then rely only on templates
        // already indexed.
        var templates = unitTemplates ?? Array.Empty<UnitTemplateV2>();
        foreach (var ut in templates)
        {
            if (string.IsNullOrWhiteSpace(ut.UnitTemplateId))
            {
                return new ConfigHotReloadResult(false, DomainKey, CurrentVersion, CurrentVersion, operatorName, DateTimeOffset.UtcNow, "怪物单位模板 ID 不能为空");
            }

            // 正式技能合法性校验（拦截泛常量与通用桩技能）
            foreach (string sk in ut.SkillIds)
            {
                // Skills are validated before the lock is taken, and the first failing skill stops
                // the whole upsert.
                if (!ValidateFormalSkillReference(sk, out string reason))
                {
                    return new ConfigHotReloadResult(false, DomainKey, CurrentVersion, CurrentVersion, operatorName, DateTimeOffset.UtcNow, $"怪物模板 [{ut.DisplayName} ({ut.UnitTemplateId})] 技能校验未通过：{reason}");
                }
            }
        }

        // The encounter is always re-pointed at the lineup submitted with it, whatever LineupId it
        // arrived with.
        var normalizedEncounter = encounter with { LineupId = lineup.LineupId };

        lock (_sync)
        {
            foreach (EncounterLineupSlotV2 slot in lineup.Slots)
            {
                // A slot with a blank template ID passes this check.
                bool inSubmitted = templates.Any(u => string.Equals(u.UnitTemplateId, slot.UnitTemplateId, StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrWhiteSpace(slot.UnitTemplateId) && !inSubmitted && !_unitTemplates.ContainsKey(slot.UnitTemplateId))
                {
                    return new ConfigHotReloadResult(false, DomainKey, _activeBundle.Version, _activeBundle.Version, operatorName, DateTimeOffset.UtcNow, $"站位 #{slot.SlotIndex} 引用了不存在的怪物模板 [{slot.UnitTemplateId}]");
                }
            }

            string previousVersion = _activeBundle.Version;
            // The name is the history count plus one with no free-name probe; with only "v1.0.0"
            // in history the result is "v1.0.2".
            string nextVersion = $"v1.0.{_versionHistory.Count + 1}";

            var mergedTemplates = new List<UnitTemplateV2>(_activeBundle.UnitTemplates);
            foreach (UnitTemplateV2 ut in templates)
            {
                // FindIndex replaces the first match ignoring case, so a submitted "Boss_A"
                // replaces an existing "boss_a" and takes its position.
                int idx = mergedTemplates.FindIndex(x => string.Equals(x.UnitTemplateId, ut.UnitTemplateId, StringComparison.OrdinalIgnoreCase));
                if (idx >= 0) mergedTemplates[idx] = ut;
                else mergedTemplates.Add(ut);
            }

            var mergedLineups = new List<EncounterLineupTemplateV2>(_activeBundle.Lineups);
            int idxLin = mergedLineups.FindIndex(x => string.Equals(x.LineupId, lineup.LineupId, StringComparison.OrdinalIgnoreCase));
            if (idxLin >= 0) mergedLineups[idxLin] = lineup;
            else mergedLineups.Add(lineup);

            var mergedEncounters = new List<EncounterDefV2>(_activeBundle.Encounters);
            int idxEnc = mergedEncounters.FindIndex(x => string.Equals(x.EncounterId, normalizedEncounter.EncounterId, StringComparison.OrdinalIgnoreCase));
            if (idxEnc >= 0) mergedEncounters[idxEnc] = normalizedEncounter;
            else mergedEncounters.Add(normalizedEncounter);

            // Knobs carry over from the active bundle; only the version and the three lists
            // change.
            var nextBundle = _activeBundle with { Version = nextVersion, UnitTemplates = mergedTemplates, Lineups = mergedLineups, Encounters = mergedEncounters };
            _versionHistory[previousVersion] = _activeBundle;
            _activeBundle = nextBundle;
            // The index gets the lineup with a normalized formation name, while the bundle (and so
            // the overlay file) keeps the name as submitted.
            RebuildIndexes(_activeBundle);
            _versionHistory[nextVersion] = nextBundle;

            if (persistCompanionFile)
            {
                // Only the upserted encounter, lineup and templates are written, not the whole
                // active bundle.
                TryPersistCustomEncounterOverlay(normalizedEncounter, lineup, templates, nextVersion);
            }

            return new ConfigHotReloadResult(true, DomainKey, previousVersion, nextVersion, operatorName, DateTimeOffset.UtcNow);
        }
    }

    /// <summary>
    /// 【顾问规范】：在内存/草案上下文中，用传入的待保存草案场次、阵容及怪物模板，即时推演生成多等级血量预览。
    /// </summary>
    public IReadOnlyList<EncounterLevelPreviewDto> PreviewDraftEncounterLevels(
        EncounterDefV2 encounter,
        EncounterLineupTemplateV2 lineup,
        IReadOnlyList<UnitTemplateV2>? draftUnitTemplates = null,
        int[]? previewLevels = null,
        int partySize = 5)
    {
        ArgumentNullException.ThrowIfNull(encounter);
        ArgumentNullException.ThrowIfNull(lineup);

        lock (_sync)
        {
            var combinedUnitTemplates = new Dictionary<string, UnitTemplateV2>(_unitTemplates, StringComparer.OrdinalIgnoreCase);
            if (draftUnitTemplates is not null)
            {
                foreach (UnitTemplateV2? ut in draftUnitTemplates)
                {
                    if (!string.IsNullOrWhiteSpace(ut.UnitTemplateId))
                    {
                        combinedUnitTemplates[ut.UnitTemplateId] = ut;
                    }
                }
            }

            return EncounterSixLayerCalculator.GenerateMultiLevelPreview(
                encounter with { LineupId = lineup.LineupId },
                lineup,
                combinedUnitTemplates,
                GambitRuleEvaluator.AllProfiles,
                previewLevels,
                Math.Clamp(partySize, 1, 5),
                BuildOpsKnobs(_activeBundle.Knobs));
        }
    }

    /// <summary>
    /// Read-modify-write of one overlay file next to the main seed file. An absent folder writes
    /// nothing, and an absent or "null" file starts a new bundle. Entries are merged by
    /// case-insensitive ID, the in-memory version is stamped on the file, and the file's own knobs
    /// are kept. Every exception is swallowed.
    /// </summary>
    private static void TryPersistCustomEncounterOverlay(
        EncounterDefV2 encounter,
        EncounterLineupTemplateV2 lineup,
        IReadOnlyList<UnitTemplateV2> units,
        string version)
    {
        try
        {
            string resolvedBase = DataPathResolver.ResolveExistingDataFile("data/json/encounters_v2/encounters_seed.json");
            string? dir = Path.GetDirectoryName(resolvedBase);
            if (string.IsNullOrWhiteSpace(dir) || !Directory.Exists(dir)) return;

            // The name ends in "_encounters.json", so the directory scan in
            // MergeAllCompanionEncounterSeeds picks it up, and its "zz" prefix sorts it after the
            // other companion files.
            string customPath = Path.Combine(dir, "zz_gm_assembled_encounters.json");

            EncounterV2SeedBundle bundle;
            if (!File.Exists(customPath))
            {
                bundle = new EncounterV2SeedBundle();
            }
            else
            {
                string rawJson = File.ReadAllText(customPath);
                bundle = JsonSerializer.Deserialize<EncounterV2SeedBundle>(rawJson) ?? new EncounterV2SeedBundle();
            }

            var mergedUnits = new List<UnitTemplateV2>(bundle.UnitTemplates);
            foreach (UnitTemplateV2 ut in units)
            {
                int idx = mergedUnits.FindIndex(x => string.Equals(x.UnitTemplateId, ut.UnitTemplateId, StringComparison.OrdinalIgnoreCase));
                if (idx >= 0) mergedUnits[idx] = ut;
                else mergedUnits.Add(ut);
            }

            var mergedLineups = new List<EncounterLineupTemplateV2>(bundle.Lineups);
            int idxLin = mergedLineups.FindIndex(x => string.Equals(x.LineupId, lineup.LineupId, StringComparison.OrdinalIgnoreCase));
            if (idxLin >= 0) mergedLineups[idxLin] = lineup;
            else mergedLineups.Add(lineup);

            var mergedEncounters = new List<EncounterDefV2>(bundle.Encounters);
            int idxEnc = mergedEncounters.FindIndex(x => string.Equals(x.EncounterId, encounter.EncounterId, StringComparison.OrdinalIgnoreCase));
            if (idxEnc >= 0) mergedEncounters[idxEnc] = encounter;
            else mergedEncounters.Add(encounter);

            var nextBundle = new EncounterV2SeedBundle
            {
                Version = version,
                Knobs = bundle.Knobs,
                UnitTemplates = mergedUnits,
                Lineups = mergedLineups,
                Encounters = mergedEncounters
            };

            string nextJson = JsonSerializer.Serialize(nextBundle, new JsonSerializerOptions
            {
                WriteIndented = true,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            });

            File.WriteAllText(customPath, nextJson);
        }
        catch
        {
            // 安全容错：即便写盘权限/并发冲突报错也不影响当前内存热加载成功
        }
    }

    // ---------------- EncounterV2 几何阶梯联动 API ----------------

    /// <summary>
    /// 提供任意敌群组 ID 和等级，立即计算该场遇敌的 6 层递推血量/差值/回路预览。
    /// </summary>
    public IReadOnlyList<EncounterLevelPreviewDto> PreviewEncounterLevels(
        string encounterId,
        int[]? previewLevels = null,
        int partySize = 5)
    {
        lock (_sync)
        {
            if (!_encounters.TryGetValue(encounterId, out EncounterDefV2? encounter))
            {
                throw new KeyNotFoundException($"未找到敌群定义 [{encounterId}]");
            }

            if (!_lineups.TryGetValue(encounter.LineupId, out EncounterLineupTemplateV2? lineup))
            {
                throw new KeyNotFoundException($"未找到敌群 [{encounterId}] 关联的阵容模板 [{encounter.LineupId}]");
            }

            return EncounterSixLayerCalculator.GenerateMultiLevelPreview(
                encounter,
                lineup,
                _unitTemplates,
                GambitRuleEvaluator.AllProfiles,
                previewLevels,
                partySize,
                BuildOpsKnobs(_activeBundle.Knobs));
        }
    }

    /// <summary>
    /// 战斗开局时，调用真函数获取当前房间的敌方阵容 BattleUnit 快照列表。
    /// </summary>
    public bool TryAssembleBattleLineup(
        string encounterId,
        IReadOnlyList<int> partyLevels,
        int partySize,
        out EncounterDefV2? encounter,
        out EncounterLineupTemplateV2? lineup,
        out IReadOnlyList<EncounterSlotComputedSnapshot>? slots,
        out List<PartyBattleEnemyDto> enemyDtos,
        int ringStep = 1,
        Random? rng = null,
        int? forceLevel = null,
        bool forceSpawnProtectedCandidate = false)
    {
        encounter = null;
        lineup = null;
        slots = Array.Empty<EncounterSlotComputedSnapshot>();
        enemyDtos = new List<PartyBattleEnemyDto>();

        lock (_sync)
        {
            if (!_encounters.TryGetValue(encounterId, out EncounterDefV2? foundEncounter)) return false;
            if (!_lineups.TryGetValue(foundEncounter.LineupId, out EncounterLineupTemplateV2? foundLineup)) return false;
            encounter = foundEncounter;
            lineup = foundLineup;

            var ops = BuildOpsKnobs(_activeBundle.Knobs);
            slots = EncounterSixLayerCalculator.ComputeLineupSnapshots(
                foundEncounter,
                foundLineup,
                _unitTemplates,
                partyLevels,
                partySize,
                ringStep,
                ops,
                GambitRuleEvaluator.AllProfiles,
                rng,
                forceLevel,
                forceSpawnProtectedCandidate);

            // Index lineups are already normalized, and normalizing again returns the same name,
            // so this only guards the DTO conversion.
            string normalizedFormation = NormalizeFormationName(foundLineup.FormationName);
            enemyDtos = EncounterSixLayerCalculator.ToPartyBattleEnemyDtos(slots, normalizedFormation);

            return true;
        }
    }

    /// <summary>
    /// 阵容元数据统一规范化（SharedLogic 内辅路径复用 Services 侧公开入口同语义）。
    /// </summary>
    public static string NormalizeFormationName(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw)) return "普通";
        return raw.Trim() switch
        {
            "普通" or "普通阵法" => raw.Trim(),
            "天覆" or "天覆阵" => "天覆阵",
            "地载" or "地载阵" => "地载阵",
            "风扬" or "风扬阵" => "风扬阵",
            "云垂" or "云垂阵" => "云垂阵",
            "龙飞" or "龙飞阵" => "龙飞阵",
            "虎翼" or "虎翼阵" => "虎翼阵",
            "鸟翔" or "鸟翔阵" => "鸟翔阵",
            "蛇蟠" or "蛇蟠阵" => "蛇蟠阵",
            "鹰啸" or "鹰啸阵" => "鹰啸阵",
            "雷绝" or "雷绝阵" => "雷绝阵",
            _ => "普通"
        };
    }

    /// <summary>
    /// 将敌群定义及各 Slot 单位的静态属性、Gambit 规则 ID 绑定到战斗房间（由主线 PVE 调用）
    /// </summary>
    public static void BindMetadataToRoom(BattleRoom room, EncounterDefV2 encounter, IReadOnlyList<EncounterSlotComputedSnapshot> slots)
    {
        var state = GambitRuleEvaluator.GetOrCreateRoomState(room);
        state.EncounterId = encounter.EncounterId;
        // An encounter without a SourceTag is tagged with its Category.
        state.SourceTag = string.IsNullOrWhiteSpace(encounter.SourceTag) ? encounter.Category : encounter.SourceTag;
        state.BattleRules = encounter.BattleRules;
        state.ResetPerWaveMechanismState();
        state.BattleStartedUtc ??= DateTimeOffset.UtcNow;

        IReadOnlyList<BattleUnit> enemies = GambitRuleEvaluator.GetUnitsOnSide(room, BattleSide.Player2);
        int count = Math.Min(enemies.Count, slots.Count);
        for (int i = 0; i < count; i++)
        {
            BattleUnit unit = enemies[i];
            EncounterSlotComputedSnapshot slot = slots[i];
            var meta = new UnitEncounterV2Metadata
            {
                SlotIndex = slot.SlotIndex,
                Role = slot.Role,
                UnitTemplateId = slot.UnitTemplateId,
                ArchetypeId = slot.ArchetypeId,
                GambitProfileId = slot.GambitProfileId,
                PetTemplateId = slot.PetTemplateId
            };
            GambitRuleEvaluator.BindUnitMetadata(unit, meta, room);
        }
    }

    /// <summary>
    /// Entries with blank IDs are left out of the indexes. IDs that differ only in case make
    /// ToDictionary throw ArgumentException after earlier fields have already been replaced, which
    /// is why ApplyHotReloadAsync rebuilds from the active bundle on failure. Lineups are stored as
    /// `with` copies carrying a normalized formation name, so indexed lineups and bundle lineups
    /// can differ.
    /// </summary>
    private void RebuildIndexes(EncounterV2SeedBundle bundle)
    {
        _unitTemplates = bundle.UnitTemplates.Where(u => !string.IsNullOrWhiteSpace(u.UnitTemplateId))
            .ToDictionary(u => u.UnitTemplateId, u => u, StringComparer.OrdinalIgnoreCase);
        _lineups = bundle.Lineups.Where(l => !string.IsNullOrWhiteSpace(l.LineupId))
            .Select(l => l with { FormationName = NormalizeFormationName(l.FormationName) })
            .ToDictionary(l => l.LineupId, l => l, StringComparer.OrdinalIgnoreCase);
        _encounters = bundle.Encounters.Where(e => !string.IsNullOrWhiteSpace(e.EncounterId))
            .ToDictionary(e => e.EncounterId, e => e, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// IsLiteral with !IsInitOnly selects const fields, and only int consts are kept; the set is
    /// built once per process on first use.
    /// </summary>
    private static readonly Lazy<HashSet<int>> SkillIdsConstIds = new(() =>
    {
        var set = new HashSet<int>();
        foreach (var field in typeof(SharedLogic.BattleProcess.SchemaV4.Skill.SkillIds).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
        {
            if (field.IsLiteral && !field.IsInitOnly && field.FieldType == typeof(int))
            {
                object? val = field.GetRawConstantValue();
                if (val is int intVal)
                {
                    set.Add(intVal);
                }
            }
        }
        return set;
    });

    /// <summary>
    /// Holds the identifiers of the same int const fields, which lets a resolved name equal to a
    /// constant's identifier pass validation.
    /// </summary>
    private static readonly Lazy<HashSet<string>> SkillIdsConstNames = new(() =>
    {
        var set = new HashSet<string>(StringComparer.Ordinal);
        foreach (var field in typeof(SharedLogic.BattleProcess.SchemaV4.Skill.SkillIds).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
        {
            if (field.IsLiteral && !field.IsInitOnly && field.FieldType == typeof(int))
            {
                set.Add(field.Name);
            }
        }
        return set;
    });

    /// <summary>
    /// Reads the active bundle without locking, so the caller must hold _sync, as GetKnobs does.
    /// </summary>
    private double GetKnobOrDefault(string k, double defVal)
    {
        return _activeBundle.Knobs.TryGetValue(k, out double v) ? v : defVal;
    }

    private static double ReadKnob(string k, double d, ref KnobLookup lookup)
    {
        return lookup.dict.TryGetValue(k, out double v) ? v : d;
    }

    /// <summary>
    /// Uses the same keys and defaults as GetKnobs: 1.0 for each multiplier and 0.05 for the spawn
    /// chance.
    /// </summary>
    private static GlobalEncounterOpsKnobs BuildOpsKnobs(IReadOnlyDictionary<string, double> dict)
    {
        var lookup = new KnobLookup { dict = dict };
        return new GlobalEncounterOpsKnobs
        {
            GlobalMonsterHpMultiplier = ReadKnob("global_monster_hp_mult", 1.0, ref lookup),
            GlobalMonsterDamageMultiplier = ReadKnob("global_monster_damage_mult", 1.0, ref lookup),
            GlobalMonsterSpeedMultiplier = ReadKnob("global_monster_speed_mult", 1.0, ref lookup),
            GlobalMonsterDefenseMultiplier = ReadKnob("global_monster_defense_mult", 1.0, ref lookup),
            FengyaoChildSpawnChance = ReadKnob("fengyao_child_spawn_chance", 0.05, ref lookup)
        };
    }

    private struct KnobLookup
    {
        public IReadOnlyDictionary<string, double> dict;
    }

    /// <summary>
    /// The first call builds the set from 12 built-in names plus the property names of the "skills"
    /// object in the base passive config file. If the file is absent or unparsable, or "skills" is
    /// not an object, only the built-in names are used. Matching is ordinal, and the set stays
    /// fixed for this instance.
    /// </summary>
    private bool IsBasePassiveBonusSkill(string skillName)
    {
        if (_cachedBasePassiveSkills is null)
        {
            var set = new HashSet<string>(StringComparer.Ordinal)
            {
                "十方无敌", "无双一击", "文韬武略", "紫薇之术", "疾风步", "风行九黎", "如意金箍", "金刚之躯", "灵猴九窍", "七十二变", "气吞山河", "生死搏"
            };
            try
            {
                string path = DataPathResolver.ResolveExistingDataFile("data/json/formula/基础属性被动加成.config.json");
                if (File.Exists(path))
                {
                    string json = File.ReadAllText(path);
                    using JsonDocument doc = JsonDocument.Parse(json);
                    if (doc.RootElement.TryGetProperty("skills", out JsonElement skillsProp) && skillsProp.ValueKind == JsonValueKind.Object)
                    {
                        foreach (JsonProperty prop in skillsProp.EnumerateObject())
                        {
                            set.Add(prop.Name);
                        }
                    }
                }
            }
            catch
            {
            }
            _cachedBasePassiveSkills = set;
        }
        return _cachedBasePassiveSkills.Contains(skillName);
    }

    /// <summary>
    /// 内置样板种子包：捉鬼五鬼抗性阵容与远古封妖阵容（含幼童保护单位候选）。
    /// </summary>
    public static EncounterV2SeedBundle BuildBuiltinSeedBundle()
    {
        var units = new List<UnitTemplateV2>
        {
            new()
            {
                // Boss templates carry Variant "头领". The blood boss also gets HpMult 1.5 on top of
                // whatever its archetype provides.
                UnitTemplateId = "zg_boss_niutou_phys_res", DisplayName = "丑时物抗牛头鬼王", ModelId = "牛头", ArchetypeId = "ghost_phys_res", Element = "土",
                SkillIds = new List<string> { "壁垒击破", "高级必杀", "高级连击", "高级鬼魂术" }, GambitProfileId = "focus_low_hp", Variant = "头领"
            },
            new()
            {
                UnitTemplateId = "zg_boss_mamian_mag_res", DisplayName = "午时法抗马面鬼王", ModelId = "马面", ArchetypeId = "ghost_mag_res", Element = "火",
                SkillIds = new List<string> { "龙卷雨击", "高级魔之心", "高级法术暴击", "高级鬼魂术" }, GambitProfileId = "default_mage", Variant = "头领"
            },
            new()
            {
                UnitTemplateId = "zg_boss_jiangshi_blood", DisplayName = "子时血牛僵尸鬼王", ModelId = "僵尸", ArchetypeId = "blood_boss", Element = "木",
                SkillIds = new List<string> { "鹰击", "高级反震", "高级再生", "高级鬼魂术" }, GambitProfileId = "focus_low_hp",
                UnitMultipliers = new StatMultiplierVector { HpMult = 1.5 }, Variant = "头领"
            },
            new()
            {
                UnitTemplateId = "zg_guard_yegui_dual_res", DisplayName = "双抗野鬼护卫", ModelId = "野鬼", ArchetypeId = "dual_res_guard", Element = "金",
                SkillIds = new List<string> { "狮搏", "高级招架", "高级防御" }, GambitProfileId = "focus_low_hp"
            },
            new()
            {
                UnitTemplateId = "zg_guard_kulou_dodge", DisplayName = "高敏骷髅护卫", ModelId = "骷髅怪", ArchetypeId = "ghost_dodge", Element = "水",
                SkillIds = new List<string> { "失心符", "高级敏捷", "高级飞行" }, GambitProfileId = "focus_low_hp"
            },
            new()
            {
                UnitTemplateId = "zg_guard_healer", DisplayName = "幽冥祭司", ModelId = "画魂", ArchetypeId = "healer_support", Element = "水",
                SkillIds = new List<string> { "我佛慈悲", "推气过宫", "水清诀", "晶清诀" }, GambitProfileId = "tiangang_healer"
            },
            new()
            {
                UnitTemplateId = "zg_guard_phys_minion", DisplayName = "恶鬼喽啰", ModelId = "山贼", ArchetypeId = "high_phys", Element = "金",
                SkillIds = new List<string> { "壁垒击破", "必杀", "偷袭" }, GambitProfileId = "focus_low_hp"
            },
            new()
            {
                UnitTemplateId = "zg_guard_mage_minion", DisplayName = "怨灵术士", ModelId = "如意仙子", ArchetypeId = "aoe_mage", Element = "火",
                SkillIds = new List<string> { "龙卷雨击", "雷击", "魔之心" }, GambitProfileId = "default_mage"
            },
            new()
            {
                UnitTemplateId = "fy_boss_ancient_demon", DisplayName = "远古万年妖王", ModelId = "黑山老妖", ArchetypeId = "blood_boss", Element = "土",
                SkillIds = new List<string> { "天雷斩", "壁垒击破", "高级必杀", "高级神佑复生" }, GambitProfileId = "focus_low_hp", Variant = "头领"
            },
            new()
            {
                UnitTemplateId = "fy_guard_healer", DisplayName = "妖族巫医", ModelId = "狐狸精", ArchetypeId = "healer_support", Element = "木",
                SkillIds = new List<string> { "我佛慈悲", "推气过宫", "晶清诀" }, GambitProfileId = "tiangang_healer"
            },
            new()
            {
                UnitTemplateId = "fy_guard_seal", DisplayName = "迷魂花妖", ModelId = "花妖", ArchetypeId = "fast_seal", Element = "木",
                SkillIds = new List<string> { "催眠符", "失心符", "高级敏捷" }, GambitProfileId = "default_phys"
            },
            new()
            {
                UnitTemplateId = "fy_guard_demon_minion", DisplayName = "远古妖兵", ModelId = "狼", ArchetypeId = "high_phys", Element = "火",
                SkillIds = new List<string> { "狮搏", "连击", "必杀" }, GambitProfileId = "focus_low_hp", Catchable = true, PetTemplateId = 2001
            },
            new()
            {
                UnitTemplateId = "fy_protected_child", DisplayName = "被封印的幼童", ModelId = "善财童子", ArchetypeId = "fragile_bonus", Element = "水",
                SkillIds = new List<string> { "防御", "幸运" }, GambitProfileId = "default_phys", Variant = "宝宝"
            }
        };

        var lineups = new List<EncounterLineupTemplateV2>
        {
            new()
            {
                // Ten slots, with MinPartySize 1 on slots 1–4, 2 on slots 5–6, 3 on slots 7–8, 4
                // on slot 9 and 5 on slot 10. Slot 2 reuses a boss template as a Normal unit,
                // scaled by HpMult 0.65 and damage multipliers 0.85.
                LineupId = "lineup_zhuagui_five_ghosts",
                DisplayName = "捉鬼五鬼抗性标准10槽阵容",
                FormationName = "天覆阵",
                PartySizeScaling = new PartySizeScalingRule
                {
                    PerExtraPlayerHpBonusPct = 0.08, PerExtraPlayerDamageBonusPct = 0.04, BaseMinionSlotsAtSolo = 4, ExtraSlotsPerPlayer = 2
                },
                Slots = new List<EncounterLineupSlotV2>
                {
                    new() { SlotIndex = 1, Role = SlotRole.Boss, UnitTemplateId = "zg_boss_niutou_phys_res", MinPartySize = 1 },
                    new()
                    {
                        SlotIndex = 2, Role = SlotRole.Normal, UnitTemplateId = "zg_boss_mamian_mag_res",
                        SlotMultipliers = new StatMultiplierVector { HpMult = 0.65, DamageMult = 0.85, MagicDamageMult = 0.85 }, MinPartySize = 1
                    },
                    new() { SlotIndex = 3, Role = SlotRole.Normal, UnitTemplateId = "zg_guard_yegui_dual_res", MinPartySize = 1 },
                    new() { SlotIndex = 4, Role = SlotRole.Normal, UnitTemplateId = "zg_guard_healer", MinPartySize = 1 },
                    new() { SlotIndex = 5, Role = SlotRole.Normal, UnitTemplateId = "zg_guard_kulou_dodge", MinPartySize = 2 },
                    new() { SlotIndex = 6, Role = SlotRole.Normal, UnitTemplateId = "zg_guard_phys_minion", MinPartySize = 2 },
                    new() { SlotIndex = 7, Role = SlotRole.Normal, UnitTemplateId = "zg_guard_mage_minion", MinPartySize = 3 },
                    new() { SlotIndex = 8, Role = SlotRole.Normal, UnitTemplateId = "zg_guard_phys_minion", MinPartySize = 3 },
                    new() { SlotIndex = 9, Role = SlotRole.Normal, UnitTemplateId = "zg_guard_mage_minion", MinPartySize = 4 },
                    new() { SlotIndex = 10, Role = SlotRole.Normal, UnitTemplateId = "zg_guard_yegui_dual_res", MinPartySize = 5 }
                }
            },
            new()
            {
                LineupId = "lineup_fengyao_ancient",
                DisplayName = "远古封妖阵容(含5%被封印的幼童保护单位)",
                FormationName = "虎翼阵",
                PartySizeScaling = new PartySizeScalingRule
                {
                    PerExtraPlayerHpBonusPct = 0.08, PerExtraPlayerDamageBonusPct = 0.04, BaseMinionSlotsAtSolo = 4, ExtraSlotsPerPlayer = 2
                },
                Slots = new List<EncounterLineupSlotV2>
                {
                    new() { SlotIndex = 1, Role = SlotRole.Boss, UnitTemplateId = "fy_boss_ancient_demon", MinPartySize = 1 },
                    new() { SlotIndex = 2, Role = SlotRole.Normal, UnitTemplateId = "fy_guard_healer", MinPartySize = 1 },
                    new() { SlotIndex = 3, Role = SlotRole.Normal, UnitTemplateId = "fy_guard_seal", MinPartySize = 1 },
                    new()
                    {
                        SlotIndex = 4, Role = SlotRole.Normal, UnitTemplateId = "fy_guard_demon_minion", MinPartySize = 1,
                        CandidatePool = new List<EncounterCandidateWeight>
                        {
                            new() { UnitTemplateId = "fy_guard_demon_minion", Weight = 95, OverrideRole = SlotRole.Normal },
                            new() { UnitTemplateId = "fy_protected_child", Weight = 5, OverrideRole = SlotRole.NeutralProtected, DisplayNameOverride = "被封印的幼童" }
                        }
                    },
                    new() { SlotIndex = 5, Role = SlotRole.Normal, UnitTemplateId = "fy_guard_demon_minion", MinPartySize = 2 },
                    new() { SlotIndex = 6, Role = SlotRole.Normal, UnitTemplateId = "fy_guard_demon_minion", MinPartySize = 2 },
                    new() { SlotIndex = 7, Role = SlotRole.Normal, UnitTemplateId = "zg_guard_mage_minion", MinPartySize = 3 },
                    new() { SlotIndex = 8, Role = SlotRole.Normal, UnitTemplateId = "fy_guard_demon_minion", MinPartySize = 3 },
                    new() { SlotIndex = 9, Role = SlotRole.Normal, UnitTemplateId = "zg_guard_mage_minion", MinPartySize = 4 },
                    new() { SlotIndex = 10, Role = SlotRole.Normal, UnitTemplateId = "fy_guard_demon_minion", MinPartySize = 5 }
                }
            }
        };

        var encounters = new List<EncounterDefV2>
        {
            new()
            {
                // The zhuagui sample scales by team average level within 30–175 and adds 0.03 ring
                // bonus per step. The fengyao sample uses TierCapped scaling with FixedLevel 69
                // and difficulty 1.1, and allows catching.
                EncounterId = "捉鬼.五鬼标准",
                DisplayName = "钟馗捉鬼·五鬼抗性样板",
                Category = "捉鬼",
                LineupId = "lineup_zhuagui_five_ghosts",
                ScalingMode = EncounterLevelScalingMode.TeamAvg,
                MinLevel = 30,
                MaxLevel = 175,
                DifficultyMultiplier = 1.0,
                RingProgressBonusPerStep = 0.03,
                SourceTag = "zhuagui",
                BattleRules = new EncounterBattleRulesV2
                {
                    AllowFlee = true, AllowCatch = false, MaxTurns = 150,
                    AffixTags = new List<string> { "ghost_ring", "five_ghosts_res" }
                }
            },
            new()
            {
                EncounterId = "远古封妖.标准",
                DisplayName = "远古封妖·幼童解救样板",
                Category = "封妖",
                LineupId = "lineup_fengyao_ancient",
                ScalingMode = EncounterLevelScalingMode.TierCapped,
                FixedLevel = 69,
                MinLevel = 30,
                MaxLevel = 175,
                DifficultyMultiplier = 1.1,
                SourceTag = "fengyao",
                BattleRules = new EncounterBattleRulesV2
                {
                    AllowFlee = true, AllowCatch = true, MaxTurns = 150,
                    AffixTags = new List<string> { "ancient_seal", "child_rescue_bonus" }
                }
            }
        };

        // The version "v1.0.0" is the first history entry when the constructor gets no bundle.
        return new EncounterV2SeedBundle
        {
            Version = "v1.0.0",
            UnitTemplates = units,
            Lineups = lineups,
            Encounters = encounters
        };
    }
}
