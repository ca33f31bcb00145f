/*
 * Builds in-memory lookup tables of skill metadata from the DSL skill definitions and serves
 * lookups and filtered listings over them. Rebuild clears both dictionaries, then walks every
 * definition, fills in display fallbacks and panel and battle flags, and indexes each entry by
 * name and, when its numeric id is positive, by number. All queries read this shared static state,
 * so they reflect only the last Rebuild; before any Rebuild they return null or nothing.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill
{
    /// <summary>
    /// 技能元数据运行时注册表。从 <see cref="SkillDefinitionV4Registry"/> 构建，
    /// 提供按名称/ID 查找 + 面板分组 + 来源过滤。
    ///
    /// 调用时机：<see cref="SkillDefinitionV4Registry.Rebuild"/> 后触发一次重建。
    /// </summary>
    public static class SkillMetadataRegistry
    {
        /// <summary>
        /// Holds only entries whose SkillId is above zero, so an entry with id 0 or below can be
        /// found by name alone.
        /// </summary>
        private static readonly Dictionary<int, SkillMetaEntry> _byId = new();
        /// <summary>
        /// Main index, keyed by the definition id; All, ByPanel, BySource and Count all read from
        /// it.
        /// </summary>
        private static readonly Dictionary<string, SkillMetaEntry> _byName = new();

        /// <summary>从 DSL 注册表重建元数据索引。</summary>
        public static void Rebuild()
        {
            // Clearing first drops definitions that were removed since the previous build from
            // both indexes.
            _byId.Clear();
            _byName.Clear();
            foreach (var (_, def) in SkillDefinitionV4Registry.All())
            {
                var m = def.Metadata;
                // An empty DisplayName falls back to the definition id. An empty Tooltip falls
                // back to Description, so Tooltip "" with Description "Heals" gives "Heals".
                var entry = new SkillMetaEntry
                {
                    SkillId      = m.SkillId,
                    Name         = def.Id,
                    DisplayName  = string.IsNullOrEmpty(m.DisplayName) ? def.Id : m.DisplayName,
                    Tooltip      = string.IsNullOrEmpty(m.Tooltip) ? m.Description : m.Tooltip,
                    Icon         = m.Icon,
                    CastType     = m.CastType,
                    SourceType   = m.SourceType,
                    Rarity       = m.Rarity,
                    RarityOrdinal = Enums.SkillRarity.Ordinal(m.Rarity),
                    IsExclusive  = m.IsExclusive,
                    IsSpecial    = m.IsSpecial,
                    PanelGroup   = Enums.SkillSourceType.PanelGroup(m.SourceType),
                    BattleUsable = Enums.SkillSourceType.IsBattleUsable(m.SourceType),
                    School          = m.School,
                    PassiveFamily   = m.PassiveFamily,
                };
                // Indexer assignment means a repeated name replaces the earlier entry instead of
                // throwing, and the same holds for a repeated SkillId.
                _byName[entry.Name] = entry;
                if (entry.SkillId > 0) _byId[entry.SkillId] = entry;   // 非数字 id 不写 _byId
            }
        }

        /// <summary>按数字 ID 查找。</summary>
        public static SkillMetaEntry Get(int skillId) => _byId.TryGetValue(skillId, out var e) ? e : null;

        /// <summary>按技能 ID（string 形式）查找。</summary>
        public static SkillMetaEntry Get(string name) => _byName.TryGetValue(name, out var e) ? e : null;

        /// <summary>获取全部元数据条目。</summary>
        public static IReadOnlyCollection<SkillMetaEntry> All() => _byName.Values;

        /// <summary>按 <see cref="SkillMetaEntry.PanelGroup"/> 过滤。</summary>
        public static IEnumerable<SkillMetaEntry> ByPanel(string panelGroup)
        {
            // Each call scans every entry, and the lazy iterator reads the dictionary only when
            // the result is enumerated.
            foreach (var e in _byName.Values)
                if (e.PanelGroup == panelGroup) yield return e;
        }

        /// <summary>按 <see cref="SkillMetaEntry.SourceType"/> 过滤。</summary>
        public static IEnumerable<SkillMetaEntry> BySource(string sourceType)
        {
            foreach (var e in _byName.Values)
                if (e.SourceType == sourceType) yield return e;
        }

        /// <summary>
        /// Counts entries by name, so it can be larger than the number of entries with a numeric
        /// id.
        /// </summary>
        public static int Count => _byName.Count;
    }
}
