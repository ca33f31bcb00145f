/*
 * Decides which mechanism affixes are active for an encounter by reading the battle rules in the
 * room's encounter state, then picks the enemy units each affix acts on (true body, twins, paper
 * dolls, escape targets) using the config's role, slot, template and archetype filters and their
 * fallbacks. Enemies are Player2 units in ActionBarOrder, minus retired wave enemies.
 * EvaluateMechanismWinOrEscape writes TrueBodyDefeated and BonusLootBag into the shared state, and
 * ResolveOrAssignTrueBodyUnit stores TrueBodyUnitInstanceId there. BuildBattleEndBonusTags turns
 * the outcome into string tags, and TryParseWaveSummaryFromTags reads those same tag formats back.
 */
using Lordemex.SharedLogic.BattleProcess.Entities;

namespace Lordemex.SharedLogic.Battle.EncounterV2
{
    public static class MechanismGhostAffixEvaluator
    {
        /// <summary>
        /// A null room, or a room with no encounter state, counts as having no affix.
        /// </summary>
        public static bool HasAnyMechanismAffix(BattleRoom room)
        {
            if (room == null) return false;
            var rState = GambitRuleEvaluator.GetRoomState(room);
            if (rState == null) return false;
            return HasAnyMechanismAffix(rState);
        }

        public static bool HasAnyMechanismAffix(RoomEncounterV2State? rState)
        {
            if (rState?.BattleRules == null) return false;
            // Any explicit affix config counts, whatever its id. Tags count only when they match a
            // known affix id, ignoring case.
            if (rState.BattleRules.MechanismAffixes is { Count: > 0 }) return true;
            if (rState.BattleRules.AffixTags is { Count: > 0 } tags)
            {
                foreach (var t in tags)
                {
                    if (IsKnownAffixId(t)) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scans MechanismAffixIds.All and compares ignoring case. A null, empty or whitespace id
        /// never matches.
        /// </summary>
        public static bool IsKnownAffixId(string? id)
        {
            if (string.IsNullOrWhiteSpace(id)) return false;
            for (var i = 0; i < MechanismAffixIds.All.Count; i++)
            {
                if (string.Equals(MechanismAffixIds.All[i], id, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Explicit configs come first, then a default config is made for each known tag not
        /// already present. Example: configs [A] and tags [a, B, unknown] give [A, B], because "a"
        /// matches A ignoring case and the unknown tag is dropped. Only tags are checked against
        /// seen ids, so duplicate explicit configs are all kept.
        /// </summary>
        public static List<MechanismAffixConfig> GetEffectiveAffixes(RoomEncounterV2State? rState)
        {
            var list = new List<MechanismAffixConfig>();
            if (rState?.BattleRules == null) return list;

            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (rState.BattleRules.MechanismAffixes != null)
            {
                foreach (var cfg in rState.BattleRules.MechanismAffixes)
                {
                    if (cfg == null || string.IsNullOrWhiteSpace(cfg.AffixId)) continue;
                    list.Add(cfg);
                    seen.Add(cfg.AffixId);
                }
            }

            if (rState.BattleRules.AffixTags != null)
            {
                foreach (var tag in rState.BattleRules.AffixTags)
                {
                    if (string.IsNullOrWhiteSpace(tag) || !IsKnownAffixId(tag) || seen.Contains(tag))
                        continue;
                    list.Add(new MechanismAffixConfig { AffixId = tag });
                    seen.Add(tag);
                }
            }

            return list;
        }

        /// <summary>
        /// Rebuilds the effective list on every call and returns the first id match, ignoring case.
        /// An explicit config therefore shadows a tag with the same id. Returns null when the id is
        /// absent.
        /// </summary>
        public static MechanismAffixConfig? FindAffix(RoomEncounterV2State? rState, string affixId)
        {
            foreach (var cfg in GetEffectiveAffixes(rState))
            {
                if (string.Equals(cfg.AffixId, affixId, StringComparison.OrdinalIgnoreCase))
                    return cfg;
            }

            return null;
        }

        /// <summary>
        /// Retired wave enemies are skipped so that units from earlier waves no longer count. With
        /// aliveOnly, removed units are dropped as well as dead ones.
        /// </summary>
        public static List<BattleUnit> GetEnemyUnits(BattleRoom room, bool aliveOnly = false)
        {
            var rState = GambitRuleEvaluator.GetRoomState(room);
            var retired = rState?.RetiredWaveEnemyInstanceIds;
            var list = new List<BattleUnit>();
            foreach (var unit in room.ActionBarOrder)
            {
                if (unit.Side != BattleSide.Player2) continue;
                if (retired != null && retired.Count > 0 && retired.Contains(unit.InstanceId))
                    continue;
                if (aliveOnly && (!unit.IsAlive || unit.IsRemoved)) continue;
                list.Add(unit);
            }

            return list;
        }

        public static List<BattleUnit> ResolveMatchedEnemies(
            BattleRoom room,
            RoomEncounterV2State? rState,
            MechanismAffixConfig cfg,
            bool defaultBossIfUnspecified,
            bool aliveOnly = false)
        {
            var enemies = GetEnemyUnits(room, aliveOnly);
            if (enemies.Count == 0) return enemies;

            // When any filter is set, only matching units are returned, and this list may be empty
            // with no fallback. With no filter, the result is either every enemy or, if
            // defaultBossIfUnspecified is set, the bosses.
            var hasFilter = cfg.TargetRole.HasValue
                || (cfg.TargetSlotIndices is { Count: > 0 })
                || (cfg.TargetUnitTemplateIds is { Count: > 0 })
                || (cfg.TargetArchetypeIds is { Count: > 0 });

            if (hasFilter)
            {
                var matched = new List<BattleUnit>();
                foreach (var unit in enemies)
                {
                    if (UnitMatchesConfig(unit, rState, cfg))
                        matched.Add(unit);
                }

                return matched;
            }

            if (!defaultBossIfUnspecified)
                return enemies;

            // 默认：Boss（slot 1）
            var bosses = new List<BattleUnit>();
            foreach (var unit in enemies)
            {
                if (IsBossUnit(unit, rState))
                    bosses.Add(unit);
            }

            // When no unit counts as a boss, the lowest slot is used. For example, slots 3, 2 and
            // 4 give the unit in slot 2. The sort only reorders this local list.
            if (bosses.Count > 0) return bosses;
            enemies.Sort((a, b) => a.SlotIndex.CompareTo(b.SlotIndex));
            return new List<BattleUnit> { enemies[0] };
        }

        /// <summary>
        /// Checked in order: the elite-boss flag, then the encounter metadata role, then slot 1 for
        /// units with no metadata.
        /// </summary>
        public static bool IsBossUnit(BattleUnit unit, RoomEncounterV2State? rState)
        {
            if (unit.IsEliteBoss) return true;
            if (rState.UnitsByInstanceId.TryGetValue(unit.InstanceId, out var meta))
                return meta.Role == SlotRole.Boss;
            return unit.SlotIndex == 1;
        }

        /// <summary>
        /// Every filter that is set must pass. The slot comes from metadata before the unit's own
        /// value. A missing role falls back to Boss or Normal from the elite flag. Template and
        /// archetype filters reject units that have no metadata.
        /// </summary>
        public static bool UnitMatchesConfig(BattleUnit unit, RoomEncounterV2State? rState, MechanismAffixConfig cfg)
        {
            rState.UnitsByInstanceId.TryGetValue(unit.InstanceId, out var meta);
            var slot = meta?.SlotIndex ?? unit.SlotIndex;

            if (cfg.TargetRole.HasValue)
            {
                var role = meta?.Role;
                if (role == null)
                    role = unit.IsEliteBoss ? SlotRole.Boss : SlotRole.Normal;
                if (role.Value != cfg.TargetRole.Value)
                    return false;
            }

            if (cfg.TargetSlotIndices is { Count: > 0 } slots && !slots.Contains(slot))
                return false;

            if (cfg.TargetUnitTemplateIds is { Count: > 0 } tpls
                && (meta == null || !tpls.Contains(meta.UnitTemplateId)))
                return false;

            if (cfg.TargetArchetypeIds is { Count: > 0 } arcs
                && (meta == null || !arcs.Contains(meta.ArchetypeId)))
                return false;

            return true;
        }

        /// <summary>真身单位 · 首次解析时分配并持久化。</summary>
        public static BattleUnit? ResolveOrAssignTrueBodyUnit(
            BattleRoom room,
            RoomEncounterV2State rState,
            MechanismAffixConfig cfg,
            Random? rng = null)
        {
            // An id that is already stored is reused while a Player2 unit with it remains in
            // ActionBarOrder, even if that unit is dead or retired. Only if it is not found is a
            // new unit chosen.
            if (!string.IsNullOrEmpty(rState.TrueBodyUnitInstanceId))
            {
                foreach (var u in room.ActionBarOrder)
                {
                    if (u.Side != BattleSide.Player2) continue;
                    if (!string.Equals(u.InstanceId, rState.TrueBodyUnitInstanceId, StringComparison.Ordinal))
                        continue;
                    return u;
                }
            }

            var enemies = GetEnemyUnits(room);
            if (enemies.Count == 0) return null;

            BattleUnit? chosen = null;
            // The preferred slot is compared against the metadata slot first, else the unit slot,
            // across all enemies, including dead ones.
            if (cfg.TrueBodySlotIndex is { } slotPref)
            {
                chosen = enemies.FirstOrDefault(u =>
                {
                    var slot = rState.UnitsByInstanceId.TryGetValue(u.InstanceId, out var m)
                        ? m.SlotIndex
                        : u.SlotIndex;
                    return slot == slotPref;
                });
            }

            if (chosen == null)
            {
                // Without a slot match, the choice is made among living filtered enemies, or all
                // living enemies when the config has no filter. If there are none, it falls back
                // to every enemy. An rng gives a random pick; without one, a hash of the room and
                // encounter ids gives the index. Example: three candidates and a hash of -7 give 7
                // % 3 = 1.
                var candidates = ResolveMatchedEnemies(room, rState, cfg, defaultBossIfUnspecified: false, aliveOnly: true);
                if (candidates.Count == 0)
                    candidates = enemies;
                var index = rng != null
                    ? rng.Next(candidates.Count)
                    : Math.Abs(HashCode.Combine(room.RoomId ?? string.Empty, rState.EncounterId ?? string.Empty)) % candidates.Count;
                chosen = candidates[index];
            }

            // Stored so that later calls and the win check all refer to the same unit.
            rState.TrueBodyUnitInstanceId = chosen.InstanceId;
            return chosen;
        }

        public static List<BattleUnit> ResolveTwinUnits(
            BattleRoom room,
            RoomEncounterV2State rState,
            MechanismAffixConfig cfg)
        {
            var hasFilter = cfg.TargetRole.HasValue
                            || cfg.TargetSlotIndices is { Count: > 0 }
                            || cfg.TargetUnitTemplateIds is { Count: > 0 }
                            || cfg.TargetArchetypeIds is { Count: > 0 };

            // Filtered twins include dead units. Otherwise a boss is a unit whose metadata role is
            // Boss or that is elite.
            if (hasFilter)
                return ResolveMatchedEnemies(room, rState, cfg, defaultBossIfUnspecified: false, aliveOnly: false);

            var enemies = GetEnemyUnits(room);
            var bosses = enemies.Where(u =>
            {
                if (rState.UnitsByInstanceId.TryGetValue(u.InstanceId, out var m))
                    return m.Role == SlotRole.Boss || u.IsEliteBoss;
                return u.IsEliteBoss;
            }).ToList();

            // Fewer than two bosses falls back to the first two enemies in action bar order, fewer
            // if fewer exist. That pair may leave out the only boss.
            if (bosses.Count >= 2) return bosses;
            return enemies.Take(Math.Min(2, enemies.Count)).ToList();
        }

        /// <summary>纸人 · 非 Boss 或名称含“纸人”的敌方单位。</summary>
        public static List<BattleUnit> ResolvePaperDollUnits(
            BattleRoom room,
            RoomEncounterV2State rState,
            MechanismAffixConfig cfg,
            bool aliveOnly = true)
        {
            var hasFilter = cfg.TargetRole.HasValue
                            || cfg.TargetSlotIndices is { Count: > 0 }
                            || cfg.TargetUnitTemplateIds is { Count: > 0 }
                            || cfg.TargetArchetypeIds is { Count: > 0 };

            // With a filter, the matched units are the paper dolls. Otherwise the dolls are every
            // non-boss unit plus any boss whose Name contains the literal marker checked below.
            if (hasFilter)
                return ResolveMatchedEnemies(room, rState, cfg, defaultBossIfUnspecified: false, aliveOnly);

            var enemies = GetEnemyUnits(room, aliveOnly);
            return enemies
                .Where(u => !IsBossUnit(u, rState) || u.Name.Contains("纸人", StringComparison.Ordinal))
                .ToList();
        }

        public static List<BattleUnit> ResolvePaperDollBosses(
            BattleRoom room,
            RoomEncounterV2State rState,
            MechanismAffixConfig cfg,
            bool aliveOnly = true)
        {
            // Dolls are resolved including dead units, so a dead doll is never counted as a boss
            // here. The result is the non-doll bosses or, if there are none, every non-doll enemy.
            var dolls = ResolvePaperDollUnits(room, rState, cfg, aliveOnly: false);
            var dollIds = new HashSet<string>(dolls.Select(d => d.InstanceId), StringComparer.Ordinal);
            var enemies = GetEnemyUnits(room, aliveOnly);
            var bosses = enemies
                .Where(u => !dollIds.Contains(u.InstanceId) && IsBossUnit(u, rState))
                .ToList();
            return bosses.Count > 0
                ? bosses
                : enemies.Where(u => !dollIds.Contains(u.InstanceId)).ToList();
        }

        public static bool IsCookingItemAction(string? ruleSkillOrItemName, MechanismAffixConfig? cfg = null)
        {
            if (string.IsNullOrWhiteSpace(ruleSkillOrItemName)) return false;
            // Trims the input, then removes the three-character item prefix from it and from each
            // accepted name, so prefixed and bare forms match.
            var raw = ruleSkillOrItemName.Trim();
            if (raw.StartsWith("道具_", StringComparison.Ordinal))
                raw = raw[3..];

            // Checks in order: config names ignoring case, then the built-in set with exact case,
            // then any name containing the cooking substring.
            if (cfg?.AcceptedItemNames is { Count: > 0 } names)
            {
                foreach (var name in cfg.AcceptedItemNames)
                {
                    if (string.IsNullOrWhiteSpace(name)) continue;
                    var normalized = name.StartsWith("道具_", StringComparison.Ordinal)
                        ? name[3..]
                        : name;
                    if (string.Equals(raw, normalized, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }

            if (KnownCookingItemNames.Contains(raw))
                return true;

            return raw.Contains("烹饪", StringComparison.Ordinal);
        }

        /// <summary>
        /// Matched with exact case against names that have already had the prefix removed.
        /// </summary>
        private static readonly HashSet<string> KnownCookingItemNames = new(StringComparer.Ordinal)
        {
            "女儿红", "珍露酒", "梅花酒", "蛇胆酒", "虎骨酒", "百味酒", "醉生梦死",
            "包子", "臭豆腐", "烤鸭", "烤肉", "佛跳墙", "翡翠豆腐", "烤鳗鱼", "长寿面", "蛇胆羹",
            "百花酿", "桂花丸", "八珍汤", "烤全羊", "十全大补汤", "豆斋果", "长寿面"
        };


        public static MechanismEvaluationResult EvaluateMechanismWinOrEscape(BattleRoom room)
        {
            if (room == null)
                return new MechanismEvaluationResult(false, false, null, false);

            var rState = GambitRuleEvaluator.GetRoomState(room);
            if (rState == null || !HasAnyMechanismAffix(rState))
                return new MechanismEvaluationResult(false, false, null, rState?.BonusLootBag ?? false);

            // A true body death is detected only when the true_body_kill_win affix exists and a
            // unit was assigned. TrueBodyDefeated is then set for good, so later calls succeed
            // even after the unit is gone.
            var trueBodyOk = rState.TrueBodyDefeated;
            var trueBodyAffix = FindAffix(rState, "true_body_kill_win");
            if (!trueBodyOk && trueBodyAffix != null
                && !string.IsNullOrEmpty(rState.TrueBodyUnitInstanceId))
            {
                var units = room.ActionBarOrder.Where(u => u.Side == BattleSide.Player2).ToList();
                var trueUnit = units.FirstOrDefault(u =>
                    string.Equals(u.InstanceId, rState.TrueBodyUnitInstanceId, StringComparison.Ordinal));
                if (trueUnit is { IsAlive: false })
                {
                    rState.TrueBodyDefeated = true;
                    trueBodyOk = true;
                }
            }

            var escapeAffix = FindAffix(rState, "escape_at_turn_end_bonus");
            if (escapeAffix != null && !rState.MechanismEscaped)
            {
                // Escape targets default to the bosses. If all are dead by EscapeRound,
                // BonusLootBag is set. Both rounds are clamped to at least 1, so an EscapeRound of
                // 0 requires the kill in round 1. The Count check keeps an empty target list from
                // passing All.
                var escapeTargets = ResolveMatchedEnemies(room, rState, escapeAffix, defaultBossIfUnspecified: true);
                var round = Math.Max(1, room.CurrentRound);
                if (escapeTargets.Count > 0
                    && escapeTargets.All(t => !t.IsAlive)
                    && round <= Math.Max(1, escapeAffix.EscapeRound))
                {
                    rState.BonusLootBag = true;
                }
            }

            // Same living-enemy rule as GetEnemyUnits: retired, dead and removed units are
            // ignored.
            var hasLivingMonster = false;
            foreach (var unit in room.ActionBarOrder)
            {
                if (unit.Side != BattleSide.Player2) continue;
                if (rState.RetiredWaveEnemyInstanceIds.Contains(unit.InstanceId)) continue;
                if (!unit.IsAlive || unit.IsRemoved) continue;
                hasLivingMonster = true;
                break;
            }

            // A defeated true body gives both leading flags true with "Ally". An escape with no
            // enemies left gives only the second flag and no bonus. Otherwise the result carries
            // just the current bonus flag.
            if (trueBodyOk)
                return new MechanismEvaluationResult(true, true, "Ally", rState.BonusLootBag);

            if (rState.MechanismEscaped && !hasLivingMonster)
                return new MechanismEvaluationResult(false, true, "Ally", false);

            return new MechanismEvaluationResult(false, false, null, rState.BonusLootBag);
        }

        /// <summary>
        /// A positive override wins. Before the battle starts, the value is 0. After that,
        /// wall-clock seconds are rounded with a minimum of 1, so 0.4 s gives 1.
        /// </summary>
        public static int ComputeElapsedSeconds(RoomEncounterV2State? rState)
        {
            if (rState.ElapsedSecondsOverride > 0) return rState.ElapsedSecondsOverride;
            if (!rState.BattleStartedUtc.HasValue) return 0;
            return Math.Max(1, (int)Math.Round((DateTimeOffset.UtcNow - rState.BattleStartedUtc.Value).TotalSeconds));
        }

        public static IReadOnlyList<string>? BuildBattleEndBonusTags(
            BattleRoom room,
            RoomEncounterV2State? rState,
            bool isVictory,
            bool isWipe,
            IReadOnlyList<string>? baseTags)
        {
            // Evaluation runs again here, and it may update the state flags before the tags are
            // read.
            var eval = EvaluateMechanismWinOrEscape(room);
            var tags = baseTags != null ? new List<string>(baseTags) : new List<string>();
            // The bonus tag is added only on victory, and the safe-wipe tag only on a wipe with
            // SafeWipeSettle enabled. Both are skipped if already present.
            if ((eval.BonusLootBag || rState.BonusLootBag) && isVictory
                && !tags.Contains("bonus_loot_bag"))
                tags.Add("bonus_loot_bag");
            if (rState.SafeWipeSettle && isWipe)
            {
                if (!tags.Contains("safe_wipe_settle"))
                    tags.Add("safe_wipe_settle");
            }

            // Wave summary tags are added whenever any wave was cleared or waves are configured.
            // They are not checked against base tags for duplicates.
            if (rState.ClearedWaves > 0 || rState.MaxWaves > 0)
            {
                tags.Add($"cleared_waves:{rState.ClearedWaves}");
                tags.Add($"total_rounds:{rState.GetTotalCumulativeRound(room)}");
                tags.Add($"elapsed_seconds:{ComputeElapsedSeconds(rState)}");
                if (!string.IsNullOrWhiteSpace(rState.WaveRewardTierCode))
                    tags.Add("wave_tier:" + rState.WaveRewardTierCode);
            }

            // Returns null instead of an empty list.
            return tags.Count > 0 ? tags : null;
        }

        public static bool TryParseWaveSummaryFromTags(
            IReadOnlyList<string>? bonusTags,
            out int clearedWaves,
            out int totalRounds,
            out int elapsedSeconds,
            out bool bonusLootBag,
            out bool safeWipeSettle)
        {
            clearedWaves = 0;
            totalRounds = 0;
            elapsedSeconds = 0;
            bonusLootBag = false;
            safeWipeSettle = false;
            // Prefixes are matched ignoring case. Unparsable numbers are ignored, and a later tag
            // of the same kind overwrites an earlier one. wave_tier tags are not read.
            if (bonusTags == null || bonusTags.Count == 0) return false;
            bool has = false;
            foreach (var tag in bonusTags)
            {
                if (string.IsNullOrWhiteSpace(tag)) continue;
                if (string.Equals(tag, "bonus_loot_bag", StringComparison.OrdinalIgnoreCase))
                {
                    bonusLootBag = true;
                    continue;
                }

                if (string.Equals(tag, "safe_wipe_settle", StringComparison.OrdinalIgnoreCase))
                {
                    safeWipeSettle = true;
                    continue;
                }

                if (tag.StartsWith("cleared_waves:", StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(tag["cleared_waves:".Length..], out var cw))
                {
                    clearedWaves = cw;
                    has = true;
                    continue;
                }

                if (tag.StartsWith("total_rounds:", StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(tag["total_rounds:".Length..], out var tr))
                {
                    totalRounds = tr;
                    continue;
                }

                if (tag.StartsWith("elapsed_seconds:", StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(tag["elapsed_seconds:".Length..], out var es))
                {
                    elapsedSeconds = es;
                }
            }

            // True only when a cleared_waves value parsed. Flag tags alone still fill the out
            // values but return false.
            return has;
        }
    }
}
