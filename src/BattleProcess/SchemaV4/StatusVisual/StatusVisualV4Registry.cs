/*
 * Keeps an in-memory index of status visual definitions, keyed by string Id and by positive
 * numeric StatusId. Register normalizes each definition in place before storing it. It infers
 * Kind, Hidden and dispel flags from metadata, applies per-status overrides from
 * StatusSourceSkillData, and fills SourceSkillId by catalog name lookup. It then throws for
 * definitions whose OnTick entries lack the "dot_hot" duration mode. A later registration with the
 * same Id or StatusId replaces the earlier entry. Both dictionaries are plain static state with no
 * locking.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Data;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;
using Lordemex.SharedLogic.BattleProcess.Status;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.StatusVisual
{
    public static class StatusVisualV4Registry
    {
        private static readonly Dictionary<int, StatusVisualDefinitionV4> _byNum = new Dictionary<int, StatusVisualDefinitionV4>();
        private static readonly Dictionary<string, StatusVisualDefinitionV4> _byId = new Dictionary<string, StatusVisualDefinitionV4>();

        /// <summary>
        /// A null definition or empty Id is ignored silently. A StatusId of zero or below can only
        /// be found through the Id map.
        /// </summary>
        public static void Register(StatusVisualDefinitionV4 sv)
        {
            if (sv == null || string.IsNullOrEmpty(sv.Id)) return;
            // Normalization runs first, so a definition that then fails validation has already
            // been changed but is never stored.
            NormalizeClassification(sv);
            ValidateTickConsistency(sv);
            _byId[sv.Id] = sv;
            if (sv.StatusId > 0) _byNum[sv.StatusId] = sv;
        }

        /// <summary>
        /// Throws InvalidOperationException when any affect entry has Trigger "OnTick" and
        /// DurationModeStr, trimmed and compared case-insensitively, is not "dot_hot". For example
        /// " DOT_HOT " passes and null fails.
        /// </summary>
        private static void ValidateTickConsistency(StatusVisualDefinitionV4 sv)
        {
            bool hasTickEntry = sv.AffectEntries.Exists(e => e.Trigger == "OnTick");
            if (!hasTickEntry) return;
            bool isDotHot = string.Equals(sv.DurationModeStr?.Trim(), "dot_hot", StringComparison.OrdinalIgnoreCase);
            if (!isDotHot)
                throw new InvalidOperationException(
                    $"[StatusVisualV4Registry] 状态 '{sv.Id}'(status_id={sv.StatusId})含 OnTick affect_entry," +
                    $" 但 duration_mode='{sv.DurationModeStr ?? "<null>"}' ≠ 'dot_hot' → 永不进 StatusManager DoT tick 循环," +
                    $" OnTick 效果静默失效。修:状态 def 加 DurationModeStr=\"dot_hot\"。");
        }

        private static void NormalizeClassification(StatusVisualDefinitionV4 sv)
        {
            var category = sv.Metadata?.Category ?? "";
            var tags = sv.Metadata?.Tags ?? new List<string>();

            // Only a Neutral Kind is inferred, and "control" maps to Debuff. Any other category
            // leaves the Kind Neutral.
            if (sv.Kind == StatusEffectKind.Neutral)
                sv.Kind = category switch
                {
                    "buff" => StatusEffectKind.Buff,
                    "debuff" => StatusEffectKind.Debuff,
                    "control" => StatusEffectKind.Debuff,
                    "passive_reactive" => StatusEffectKind.Passive,
                    _ => StatusEffectKind.Neutral,
                };

            if (category == "visual_receipt")
                sv.Hidden = true;

            // Flags are combined with OR onto existing values and are never cleared.
            if (tags.Contains("poison") || tags.Contains("毒"))
                sv.DispelCategory |= DispelCategory.毒;
            if (tags.Contains("异常"))
                sv.DispelCategory |= DispelCategory.异常;
            if (category == "control" || tags.Contains("control"))
                sv.DispelCategory |= DispelCategory.控制;

            // A status still Neutral after inference becomes undispellable. The override table
            // below runs afterwards and can undo this.
            if (sv.Kind == StatusEffectKind.Neutral
                && sv.DispelResist == DispelResist.Dispellable)
            {
                sv.DispelResist = DispelResist.Undispellable;
            }

            if (StatusSourceSkillData.DispelResistOverride.TryGetValue(sv.StatusId, out var resistOv))
                sv.DispelResist = resistOv;

            // Fills the source skill only when none is set. The catalog lookup may trigger
            // SkillCatalogTextRegistry's first load.
            if (sv.SourceSkillId == 0
                && StatusSourceSkillData.SourceByStatus.TryGetValue(sv.StatusId, out var srcName)
                && SkillCatalogTextRegistry.TryGetId(srcName, out var srcSkillId))
            {
                sv.SourceSkillId = srcSkillId;
            }
        }

        public static StatusVisualDefinitionV4? Get(int statusId)
        {
            if (statusId <= 0) return null;
            return _byNum.TryGetValue(statusId, out var def) ? def : null;
        }

        public static StatusVisualDefinitionV4? GetByName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return _byId.TryGetValue(name, out var def) ? def : null;
        }

        public static StatusVisualDefinitionV4? Get(string id) => GetByName(id);

        /// <summary>
        /// Returns the live dictionary behind a read-only interface, so later Register or Clear
        /// calls show through it.
        /// </summary>
        public static IReadOnlyDictionary<string, StatusVisualDefinitionV4> All() => _byId;

        public static int Count => _byId.Count;

        public static void Clear()
        {
            _byId.Clear();
            _byNum.Clear();
        }
    }
}
