/// 对象级追踪表（ConditionalWeakTable<BattleUnit, T>）在房间对象被 GC 后
/// 自动释放元数据，彻底规避按 RoomId 全局缓存导致的状态泄漏风险。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Entities;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;
using Lordemex.SharedLogic.BattleProcess.Status;
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.Battle.EncounterV2
{
    /// <summary>
    /// Gambit AI 条件评估与动作生成引擎（EncounterV2）。
    /// 从已注册的 Gambit Profile 读取规则，结合房间上下文（BattleRoom）生成 BattleAction。
    /// </summary>
    public static class GambitRuleEvaluator
    {
        // === AI 条件评估引擎（Gambit） ===

        /// <summary>
        /// 根据规则条件判断当前战局是否满足（EncounterV2 专用）。
        /// </summary>
        private static bool EvaluateCondition(
            GambitRule rule,
            BattleUnit actor,
            BattleRoom room,
            UnitEncounterV2Metadata? unitMeta,
            RoomEncounterV2State roomState)
        {
            // A round counter of zero or below is treated as round 1. This keeps OnlyFirstRound,
            // EveryNRounds and the Min/Max bounds consistent before the room's counter first
            // advances, and it matches the clamp used when focus marks are stored and checked.
            var cond = rule.Condition;
            int currentRound = Math.Max(1, room.CurrentRound);

            // 1. 回合数限制
            if (cond.OnlyFirstRound && currentRound != 1) return false;
            // The rule fires only on multiples of N. For example, with EveryNRounds = 3, round 6
            // passes (6 % 3 == 0) and round 7 fails (7 % 3 == 1). A null, zero or negative value
            // switches the check off.
            if (cond.EveryNRounds is > 0 && currentRound % cond.EveryNRounds.Value != 0) return false;
            // MinRound and MaxRound are inclusive bounds. With MinRound = 2 and MaxRound = 4,
            // rounds 2, 3 and 4 pass. Zero or negative values disable each bound.
            if (cond.MinRound is > 0 && currentRound < cond.MinRound.Value) return false;
            if (cond.MaxRound is > 0 && currentRound > cond.MaxRound.Value) return false;

            // 2. 施放次数限制
            if (cond.MaxCastsPerBattle is > 0)
            {
                // The cast counter key is the RuleId, or "Priority:SkillId" when the RuleId is
                // blank (for example "2:雷击"). TrySelectAction builds the same key when it
                // increments the counter, so the two formulas must stay identical or the cap will
                // never be reached.
                var ruleKey = string.IsNullOrWhiteSpace(rule.RuleId) ? $"{rule.Priority}:{rule.Action.SkillId}" : rule.RuleId!;
                // unitMeta comes from TrySelectAction. A counter only grows when its rule is the
                // one actually chosen, so a rule that passes here but loses the weighted pick does
                // not use up a cast.
                int castCount = unitMeta!.RuleCastCounts.GetValueOrDefault(ruleKey, 0);
                if (castCount >= cond.MaxCastsPerBattle.Value) return false;
            }

            // 3. 血量比例检测（0-1 浮点或 0-100 整数统一归一化）
            double hpRatio = GetHpRatio(actor);
            // SelfHpPctBelow is strict. A threshold of 30 normalizes to 0.3, so 250/1000 HP (0.25)
            // passes, while exactly 300/1000 fails.
            if (cond.SelfHpPctBelow is { } selfBelow && hpRatio >= NormalizeRatio(selfBelow)) return false;
            // SelfHpPctAbove is inclusive. A ratio equal to the normalized threshold passes, and
            // only a lower ratio rejects the rule.
            if (cond.SelfHpPctAbove is { } selfAbove && hpRatio < NormalizeRatio(selfAbove)) return false;

            // Only two sides exist. Any side other than Player1 maps its opponent to Player1.
            BattleSide enemySide = actor.Side == BattleSide.Player1 ? BattleSide.Player2 : BattleSide.Player1;
            var alliesAll = GetUnitsOnSide(room, actor.Side);
            // Neutral protected units never count as allies, for any of the ally-based checks
            // below.
            var allies = alliesAll.Where(u => GetUnitRole(u, room) != SlotRole.NeutralProtected).ToList();
            // Removed units fall into neither the alive list nor the dead list. A unit that has
            // left the battle therefore cannot trigger heal, revive or dead-count conditions.
            var aliveAllies = allies.Where(u => u.IsAlive && !u.IsRemoved).ToList();
            var deadAllies = allies.Where(u => !u.IsAlive && !u.IsRemoved).ToList();

            // 友方最低血量阈值
            if (cond.AllyHpPctBelow is { } aBelow)
            {
                double threshold = NormalizeRatio(aBelow);
                // The condition passes if any living ally is below the threshold. The actor itself
                // counts when it is listed on its own side. With AllyHpPctBelow = 0.6, one ally at
                // 590/1000 is enough.
                if (!aliveAllies.Any(u => GetHpRatio(u) < threshold)) return false;
            }

            // 首领血量阈值
            if (cond.BossHpPctBelow is { } bBelow)
            {
                double threshold = NormalizeRatio(bBelow);
                // The boss is the first ally, in GetUnitsOnSide order, whose role is Boss or whose
                // IsEliteBoss flag is set. A missing or dead boss makes this HP check fail rather
                // than pass.
                var boss = allies.FirstOrDefault(u => GetUnitRole(u, room) == SlotRole.Boss || u.IsEliteBoss);
                if (boss == null || !boss.IsAlive || GetHpRatio(boss) >= threshold) return false;
            }

            // 首领已倒地检测
            if (cond.RequireDeadBoss)
            {
                // Only dead, non-removed allies are searched. The rule therefore needs a boss body
                // still present on the field, for example as a revive target.
                bool hasDeadBoss = deadAllies.Any(u => GetUnitRole(u, room) == SlotRole.Boss || u.IsEliteBoss);
                if (!hasDeadBoss) return false;
            }

            // 倒地数量阈值
            if (cond.MinDeadAllyCount is > 0 && deadAllies.Count < cond.MinDeadAllyCount.Value) return false;

            // 封印数量阈值
            if (cond.MinSealedAllyCount is > 0)
            {
                // Only living allies are tested for seal statuses. A sealed unit that has since
                // died no longer counts toward the threshold.
                int sealed_count = aliveAllies.Count(u => IsUnitSealed(u));
                if (sealed_count < cond.MinSealedAllyCount.Value) return false;
            }

            if (cond.MinAliveEnemyCount is > 0)
            {
                // Neutral protected units on the enemy side are left out of the living-enemy
                // count.
                int aliveEnemyCount = GetUnitsOnSide(room, enemySide)
                    .Count(u => u.IsAlive && !u.IsRemoved && GetUnitRole(u, room) != SlotRole.NeutralProtected);
                if (aliveEnemyCount < cond.MinAliveEnemyCount.Value) return false;
            }

            // The focus target is looked up on the opposing side. It is valid only while the
            // marked unit is alive, not removed, and the mark belongs to the current round.
            if (cond.RequireTeamFocusTarget)
            {
                if (GetActiveTeamFocusTarget(room, enemySide) == null) return false;
            }

            // Every configured condition is combined with AND. A GambitCondition with nothing set
            // passes in every round.
            return true;
        }

        /// <summary>
        /// 把 GambitActionSpec 解析为具体的 (skillName, 目标 BattleUnit)。
        /// 对 EncounterV2：TargetPolicy 优先，然后才是旧的 .Skills.selection。
        /// 返回 false 时本次规则跳过。
        /// </summary>
        private static bool TryResolveRuleActionAndTarget(
            GambitActionSpec spec, BattleUnit actor, BattleRoom room, RoomEncounterV2State roomState,
            Random? rng, out string resolvedSkillName, out BattleUnit? target)
        {
            // The out values are reset first, so a false return never leaves stale values from an
            // earlier call.
            resolvedSkillName = string.Empty;
            target = null;

            // Defend needs no skill name, ownership check or cooldown check. The target is always
            // the actor.
            if (spec.ActionType == GambitActionType.Defend)
            {
                target = actor;
                return true;
            }

            if (spec.ActionType == GambitActionType.NormalAttack)
            {
                // A normal attack bypasses skill lookup and cooldowns. The fixed name returned
                // here is what BuildBattleAction later maps to the normal-attack skill id.
                var attackTarget = SelectTarget(spec, actor, room, roomState, rng);
                if (attackTarget == null) return false;
                resolvedSkillName = "普通攻击";
                target = attackTarget;
                return true;
            }

            // Skill resolution runs in three steps. The configured id is translated to a name
            // first. If that yields nothing, an owned skill suited to the policy is picked. If the
            // actor has a skill list and lacks the named skill, an owned substitute replaces it
            // when one exists.
            var skillName = EncounterSixLayerCalculator.ResolveSkillChineseName(spec.SkillId!);
            if (string.IsNullOrWhiteSpace(skillName))
            {
                skillName = PickOwnedSkillForPolicy(actor, spec.TargetSide, spec.TargetPolicy) ?? string.Empty;
            }
            else if (actor.BattleSkills.Count > 0 && !actor.HasSkill(skillName))
            {
                // When no compatible owned substitute exists, the configured name is kept. It
                // still has to pass the definition and cooldown checks below. An actor with an
                // empty BattleSkills list always keeps the configured name.
                var ownedFallback = PickOwnedSkillForPolicy(actor, spec.TargetSide, spec.TargetPolicy);
                if (!string.IsNullOrWhiteSpace(ownedFallback)) skillName = ownedFallback!;
            }

            if (string.IsNullOrWhiteSpace(skillName)) return false;

            // A skill with no registered definition skips the compatibility check. It is then
            // filtered only by its cooldown.
            var def = SkillDefinitionV4Registry.Get(skillName);
            if (def != null && !IsSkillCompatibleWithSpec(def, spec.TargetSide, spec.TargetPolicy))
                return false;

            // A positive remaining cooldown rejects the rule for this turn. A missing entry, or
            // zero, means the skill is ready.
            if (actor.Cooldowns.TryGetValue(skillName, out int cd) && cd > 0) return false;

            // The target is chosen only after every skill check has passed. This matters because
            // the TeamFocusTarget policy in SelectTarget can write a new focus mark into room
            // state.
            var actualTarget = SelectTarget(spec, actor, room, roomState, rng);
            if (actualTarget == null) return false;

            resolvedSkillName = skillName;
            target = actualTarget;
            return true;
        }

        private static bool IsSkillCompatibleWithSpec(
            SkillDefinitionV4 def, GambitTargetSide targetSide, GambitTargetPolicy policy)
        {
            // Only skills whose cast type is "主动" and whose category is not "被动" qualify for
            // gambit use.
            if (def.Metadata.CastType != "主动" || def.Metadata.Category == "被动") return false;

            string? targetSideStr = def.Targeting?.Side;
            // Skills that target dead units are accepted only for the two revive policies. This
            // stops, for example, a corpse-target skill from being chosen for an ordinary ally
            // heal.
            bool isRevivePolicy = policy == GambitTargetPolicy.DeadBossFirstThenDeadAlly || policy == GambitTargetPolicy.DeadAlly;

            if (string.Equals(def.Targeting?.Filter, "dead", StringComparison.OrdinalIgnoreCase) && !isRevivePolicy)
                return false;

            // A spec counts as ally-targeted if its side is Ally or its policy is one of the
            // ally-only policies. The policy can make a spec ally-targeted even when TargetSide
            // says otherwise.
            bool isAllySide = targetSide == GambitTargetSide.Ally || policy == GambitTargetPolicy.DeadBossFirstThenDeadAlly || policy == GambitTargetPolicy.DeadAlly || policy == GambitTargetPolicy.SealedAlly || policy == GambitTargetPolicy.LowestHpAlly;

            // The definition's side string must agree with the spec. For example, a skill
            // targeting "敌方" paired with LowestHpAlly gives isAllySide = true and is rejected. A
            // null or unrecognized side string is accepted for any spec.
            return targetSideStr switch
            {
                "自己" or "自身" or "self" => targetSide == GambitTargetSide.Self || policy == GambitTargetPolicy.Self,
                "友方" or "我方" or "ally" => isAllySide,
                "敌方" or "enemy" => !isAllySide && targetSide != GambitTargetSide.Self && policy != GambitTargetPolicy.Self,
                _ => true,
            };
        }

        private static string? PickOwnedSkillForPolicy(BattleUnit actor, GambitTargetSide targetSide, GambitTargetPolicy policy)
        {
            // The result is never null from this method when the actor owns nothing. It returns
            // null so the caller can skip the rule.
            var owned = actor.OwnedSkillNames().ToList();
            if (owned.Count == 0) return null;

            // Each policy-specific list is scanned in the order written, and the first owned entry
            // wins. These picks skip the compatibility test here. TryResolveRuleActionAndTarget
            // still checks the definition and cooldown afterwards.
            if (policy == GambitTargetPolicy.DeadBossFirstThenDeadAlly || policy == GambitTargetPolicy.DeadAlly)
            {
                string[] revivePriority = { "我佛慈悲", "起死回生", "回魂咒", "慈航普度" };
                foreach (var sk in revivePriority)
                    if (owned.Contains(sk)) return sk;
            }

            if (policy == GambitTargetPolicy.LowestHpAlly)
            {
                string[] healPriority = { "推气过宫", "救死扶伤", "生命之泉", "地涌金莲", "普渡众生", "命归术", "气归术", "四海升平" };
                foreach (var sk in healPriority)
                    if (owned.Contains(sk)) return sk;
            }

            if (policy == GambitTargetPolicy.SealedAlly)
            {
                string[] unsealPriority = { "水清诀", "晶清诀", "玉清诀", "冰清诀" };
                foreach (var sk in unsealPriority)
                    if (owned.Contains(sk)) return sk;
            }

            // Without a policy-specific match, the first owned skill in OwnedSkillNames order
            // whose definition passes IsSkillCompatibleWithSpec is used. Owned skills without a
            // registered definition are never chosen here.
            foreach (var skillName in owned)
            {
                var def = SkillDefinitionV4Registry.Get(skillName);
                if (def != null && IsSkillCompatibleWithSpec(def, targetSide, policy))
                    return skillName;
            }

            return null;
        }

        private static BattleUnit? SelectTarget(
            GambitActionSpec spec, BattleUnit actor, BattleRoom room, RoomEncounterV2State roomState, Random? rng)
        {
            // A Self side or Self policy short-circuits to the actor, whichever of the two fields
            // carries it.
            if (spec.TargetSide == GambitTargetSide.Self || spec.TargetPolicy == GambitTargetPolicy.Self)
                return actor;

            BattleSide enemySide = actor.Side == BattleSide.Player1 ? BattleSide.Player2 : BattleSide.Player1;

            // This branch must use the same ally test as the isAllySide expression in
            // IsSkillCompatibleWithSpec. Otherwise a skill judged ally-compatible could be aimed
            // at enemies.
            if (spec.TargetSide == GambitTargetSide.Ally ||
                spec.TargetPolicy == GambitTargetPolicy.DeadBossFirstThenDeadAlly ||
                spec.TargetPolicy == GambitTargetPolicy.DeadAlly ||
                spec.TargetPolicy == GambitTargetPolicy.SealedAlly ||
                spec.TargetPolicy == GambitTargetPolicy.LowestHpAlly)
            {
                // Neutral protected units are never chosen as ally targets. Removed units are
                // excluded from both the alive and the dead lists.
                var allies = GetUnitsOnSide(room, actor.Side).Where(u => GetUnitRole(u, room) != SlotRole.NeutralProtected).ToList();
                var alive = allies.Where(u => u.IsAlive && !u.IsRemoved).ToList();
                var dead = allies.Where(u => !u.IsAlive && !u.IsRemoved).ToList();
                // DeadAlly and DeadBossFirstThenDeadAlly return null when nobody is down, so the
                // rule is skipped. SealedAlly falls back to the lowest-HP-ratio living ally when
                // nobody is sealed. Any other ally policy picks the lowest HP ratio, or the actor
                // if no ally is alive.
                return spec.TargetPolicy switch
                {
                    GambitTargetPolicy.DeadBossFirstThenDeadAlly =>
                        dead.FirstOrDefault(u => GetUnitRole(u, room) == SlotRole.Boss || u.IsEliteBoss)
                        ?? dead.FirstOrDefault(),
                    GambitTargetPolicy.DeadAlly => dead.FirstOrDefault(),
                    GambitTargetPolicy.SealedAlly =>
                        alive.FirstOrDefault(IsUnitSealed)
                        ?? alive.OrderBy(GetHpRatio).FirstOrDefault(),
                    GambitTargetPolicy.LowestHpAlly =>
                        alive.OrderBy(GetHpRatio).ThenBy(u => u.Hp).FirstOrDefault(),
                    _ => alive.OrderBy(GetHpRatio).FirstOrDefault() ?? actor,
                };
            }

            // Enemy targets exclude hidden, removed, dead and neutral protected units. Because
            // OrderBy is stable, ties in each policy below resolve to the earliest unit in
            // GetUnitsOnSide order.
            var enemyAlive = GetUnitsOnSide(room, enemySide)
                .Where(u => u.IsAlive && !u.IsRemoved && !u.IsHidden && GetUnitRole(u, room) != SlotRole.NeutralProtected)
                .ToList();
            // An empty enemy list makes every enemy policy return null. This lets the caller skip
            // the rule, and it guarantees the First() calls below have an element.
            if (enemyAlive.Count == 0) return null;

            switch (spec.TargetPolicy)
            {
                case GambitTargetPolicy.TeamFocusTarget:
                    // A mark already set this round is reused. This is what makes later actors on
                    // the same team hit the same unit.
                    var existingFocus = GetActiveTeamFocusTarget(room, enemySide);
                    if (existingFocus != null) return existingFocus;
                    // A new mark goes to the lowest absolute HP, with ties broken by HP ratio. It
                    // is written immediately, even if this rule later loses the weighted pick
                    // within its priority group.
                    var newFocus = enemyAlive.OrderBy(u => u.Hp).ThenBy(GetHpRatio).First();
                    SetTeamFocusTarget(room, newFocus.InstanceId, room.CurrentRound);
                    return newFocus;
                case GambitTargetPolicy.LowestHp:
                    // Absolute HP is the primary key, and HP ratio breaks ties. For example, an
                    // enemy at 300/5000 is chosen before one at 400/500.
                    return enemyAlive.OrderBy(u => u.Hp).ThenBy(GetHpRatio).First();
                case GambitTargetPolicy.LowestHpPct:
                    // This is the reverse of LowestHp. For example, 400/500 (0.8) loses to
                    // 3000/5000 (0.6), because the ratio is compared first.
                    return enemyAlive.OrderBy(GetHpRatio).ThenBy(u => u.Hp).First();
                case GambitTargetPolicy.HighestHp:
                    return enemyAlive.OrderByDescending(u => u.Hp).First();
                case GambitTargetPolicy.FastestSpeed:
                    // Speed is read from derived stats, and the fastest enemy is chosen.
                    return enemyAlive.OrderByDescending(u => u.Derived.Speed).First();
                case GambitTargetPolicy.LowestPhysDef:
                    // Physical and magic defense use the same pattern: lowest defense first, then
                    // lowest absolute HP.
                    return enemyAlive.OrderBy(u => u.Derived.Defense).ThenBy(u => u.Hp).First();
                case GambitTargetPolicy.LowestMagDef:
                    return enemyAlive.OrderBy(u => u.Derived.MagicDefense).ThenBy(u => u.Hp).First();
                default:
                    // Any other policy picks a uniformly random living enemy. Without an rng, the
                    // pick is deterministic and always takes the first enemy in list order.
                    int idx = rng != null ? rng.Next(enemyAlive.Count) : 0;
                    return enemyAlive[idx];
            }
        }

        private static void ApplyFocusMarkIfRequested(
            GambitActionSpec spec, BattleUnit actor, SlotRole actorRole,
            BattleRoom room, RoomEncounterV2State roomState, BattleUnit selectedTarget)
        {
            // Marks are only placed on units of the opposing side. Heals, revives and self-casts
            // never move the focus mark.
            if (selectedTarget.Side == actor.Side) return;

            // A spec can request the mark explicitly. A Boss-role actor also marks automatically
            // whenever its policy is LowestHp, LowestHpPct or TeamFocusTarget, so its guards can
            // follow up in the same round.
            bool shouldSetMark = spec.SetsTeamFocusMark ||
                                 (actorRole == SlotRole.Boss &&
                                  (spec.TargetPolicy == GambitTargetPolicy.LowestHp ||
                                   spec.TargetPolicy == GambitTargetPolicy.LowestHpPct ||
                                   spec.TargetPolicy == GambitTargetPolicy.TeamFocusTarget));

            if (shouldSetMark)
            {
                roomState.FocusTargetInstanceId = selectedTarget.InstanceId;
                // The round is clamped the same way GetActiveTeamFocusTarget clamps it. A mark set
                // in round 0 or 1 is therefore readable in round 1.
                roomState.FocusTargetRound = Math.Max(1, room.CurrentRound);
            }
        }

        private static BattleAction BuildBattleAction(
            BattleUnit actor, GambitActionSpec spec, string resolvedSkillName, BattleUnit target)
        {
            // Defend always targets the actor and carries no skill id, whatever target was
            // resolved.
            if (spec.ActionType == GambitActionType.Defend)
                return new BattleAction { Type = BattleActionType.Defend, SkillId = string.Empty, TargetInstanceId = actor.InstanceId, TargetIds = new List<string> { actor.InstanceId } };

            // Normal attacks are sent with the fixed id "10001". A skill spec whose resolved name
            // is the normal-attack name takes this path too.
            if (spec.ActionType == GambitActionType.NormalAttack || string.Equals(resolvedSkillName, "普通攻击", StringComparison.Ordinal))
                return new BattleAction { Type = BattleActionType.Skill, SkillId = "10001", TargetInstanceId = target.InstanceId, TargetIds = new List<string> { target.InstanceId } };

            // For real skills, the resolved name itself is sent as SkillId.
            return new BattleAction { Type = BattleActionType.Skill, SkillId = resolvedSkillName, TargetInstanceId = target.InstanceId, TargetIds = new List<string> { target.InstanceId } };
        }

        private static (GambitRule Rule, string ResolvedSkillName, BattleUnit Target) PickWeightedCandidate(
            List<(GambitRule Rule, string ResolvedSkillName, BattleUnit Target)> candidates, Random? rng)
        {
            // With one candidate, or no rng, the first candidate wins. That is the earliest rule
            // listed within the priority group.
            if (candidates.Count == 1 || rng == null) return candidates[0];

            // Weights below 1 count as 1. For example, weights 100, 0 and 50 give a total of 151.
            // A roll of 0–99 picks the first candidate, a roll of 100 picks the second, and
            // 101–150 picks the third.
            int totalWeight = candidates.Sum(c => Math.Max(1, c.Rule.Weight));
            int roll = rng.Next(Math.Max(1, totalWeight));
            int acc = 0;
            foreach (var c in candidates)
            {
                acc += Math.Max(1, c.Rule.Weight);
                if (roll < acc) return c;
            }
            return candidates[0];
        }

        // === 通用 AI 辅助方法 ===

        private static double GetHpRatio(BattleUnit u) => u.MaxHp > 0 ? (double)u.Hp / u.MaxHp : 1.0;

        /// <summary>
        /// Values above 1 are read as percentages. Both 60 and 0.6 become 0.6, while exactly 1
        /// stays 1.0 and means 100%, not 1%.
        /// </summary>
        private static double NormalizeRatio(double raw) => raw > 1.0 ? raw / 100.0 : raw;

        private static bool IsUnitSealed(BattleUnit u)
        {
            // A null or empty status list counts as not sealed.
            if (u.Statuses == null || u.Statuses.Count == 0) return false;
            foreach (var st in u.Statuses)
            {
                // Status names are matched by substring, not exact name. The two one-character
                // fragments match any status whose name contains that character.
                if (st.Name.Contains("封", StringComparison.Ordinal) ||
                    st.Name.Contains("符", StringComparison.Ordinal) ||
                    st.Name.Contains("日月乾坤", StringComparison.Ordinal) ||
                    st.Name.Contains("似玉生香", StringComparison.Ordinal) ||
                    st.Name.Contains("含情脉脉", StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }

        // === 内置 Gambit Profile ===

        private static Dictionary<string, GambitProfile> BuildBuiltinProfiles()
        {
            // These profiles exist from static initialization onward. Loaded or registered
            // profiles with the same ProfileId replace them.
            var builtin = new[]
            {
                new GambitProfile
                {
                    // Rule 1 has an empty condition, so it wins priority 1 whenever its skill and
                    // target resolve. Rule 2 is reached only when rule 1 cannot resolve and a mark
                    // already exists. The fallback then attacks, and it sets the mark itself.
                    ProfileId = "focus_low_hp",
                    DisplayName = "集火残血点杀",
                    Description = "主怪标记敌方最低气血目标立集火标（TeamFocusTarget），护卫同回合跟进集火同一目标",
                    Rules = new List<GambitRule>
                    {
                        new GambitRule
                        {
                            // In this profile, Weight has no effect, because each priority level
                            // holds one rule and a lone candidate is returned directly.
                            RuleId = "boss_mark_lowest_hp",
                            Name = "首领立标点杀最低血目标",
                            Priority = 1,
                            Weight = 100,
                            Condition = new GambitCondition(),
                            Action = new GambitActionSpec { ActionType = GambitActionType.Skill, SkillId = "横扫千军", TargetSide = GambitTargetSide.Enemy, TargetPolicy = GambitTargetPolicy.TeamFocusTarget, SetsTeamFocusMark = true },
                        },
                        new GambitRule
                        {
                            RuleId = "guard_follow_focus",
                            Name = "护卫跟进集火标记目标",
                            Priority = 2,
                            Weight = 100,
                            Condition = new GambitCondition { RequireTeamFocusTarget = true },
                            Action = new GambitActionSpec { ActionType = GambitActionType.NormalAttack, SkillId = "普通攻击", TargetSide = GambitTargetSide.Enemy, TargetPolicy = GambitTargetPolicy.TeamFocusTarget },
                        },
                    },
                    FallbackAction = new GambitActionSpec { ActionType = GambitActionType.NormalAttack, SkillId = "普通攻击", TargetSide = GambitTargetSide.Enemy, TargetPolicy = GambitTargetPolicy.TeamFocusTarget, SetsTeamFocusMark = true },
                },
                new GambitProfile
                {
                    ProfileId = "tiangang_healer",
                    DisplayName = "天罡医疗护卫",
                    Description = "主怪或友方倒地时最高优先级施放我佛慈悲复活（整场限3次）；友方残血时推气过宫群疗；全员健康时普攻残血",
                    Rules = new List<GambitRule>
                    {
                        new GambitRule
                        {
                            // With at least one dead ally, revival outranks unsealing and healing.
                            // MaxCastsPerBattle caps it at three uses per unit metadata. After
                            // that, lower priorities take over.
                            RuleId = "revive_dead_boss_first",
                            Name = "主怪/友方倒地优先我佛慈悲拉人",
                            Priority = 1,
                            Weight = 100,
                            Condition = new GambitCondition { MinDeadAllyCount = 1, MaxCastsPerBattle = 3 },
                            Action = new GambitActionSpec { ActionType = GambitActionType.Skill, SkillId = "我佛慈悲", TargetSide = GambitTargetSide.Ally, TargetPolicy = GambitTargetPolicy.DeadBossFirstThenDeadAlly },
                        },
                        new GambitRule
                        {
                            RuleId = "unseal_allies",
                            Name = "友方2人以上被封施放晶清诀",
                            Priority = 2,
                            Weight = 100,
                            Condition = new GambitCondition { MinSealedAllyCount = 2, MaxCastsPerBattle = 2 },
                            Action = new GambitActionSpec { ActionType = GambitActionType.Skill, SkillId = "晶清诀", TargetSide = GambitTargetSide.Ally, TargetPolicy = GambitTargetPolicy.SealedAlly },
                        },
                        new GambitRule
                        {
                            RuleId = "heal_low_hp_ally",
                            Name = "友方气血低于60%施放推气过宫",
                            Priority = 3,
                            Weight = 100,
                            Condition = new GambitCondition { AllyHpPctBelow = 0.6 },
                            Action = new GambitActionSpec { ActionType = GambitActionType.Skill, SkillId = "推气过宫", TargetSide = GambitTargetSide.Ally, TargetPolicy = GambitTargetPolicy.LowestHpAlly },
                        },
                    },
                    FallbackAction = new GambitActionSpec { ActionType = GambitActionType.NormalAttack, SkillId = "普通攻击", TargetSide = GambitTargetSide.Enemy, TargetPolicy = GambitTargetPolicy.LowestHp },
                },
                new GambitProfile
                {
                    ProfileId = "default_phys",
                    DisplayName = "标准物理输出",
                    Description = "气血充沛时优先施放物理主动技能（鹰击/横扫千军/狮搏）攻击物防最低或集火目标，否则普攻残血",
                    Rules = new List<GambitRule>
                    {
                        new GambitRule
                        {
                            // 0.3 is already a ratio, so the burst skill is used while the actor
                            // has at least 30% HP. Below that, the fallback normal attack is used.
                            RuleId = "phys_skill_burst",
                            Name = "物理主动技能破防点杀",
                            Priority = 1,
                            Weight = 100,
                            Condition = new GambitCondition { SelfHpPctAbove = 0.3 },
                            Action = new GambitActionSpec { ActionType = GambitActionType.Skill, SkillId = "横扫千军", TargetSide = GambitTargetSide.Enemy, TargetPolicy = GambitTargetPolicy.LowestPhysDef },
                        },
                    },
                    FallbackAction = new GambitActionSpec { ActionType = GambitActionType.NormalAttack, SkillId = "普通攻击", TargetSide = GambitTargetSide.Enemy, TargetPolicy = GambitTargetPolicy.LowestHp },
                },
                new GambitProfile
                {
                    ProfileId = "default_mage",
                    DisplayName = "标准群法压制",
                    Description = "敌方存活>=2时施放龙卷雨击/地狱烈火群秒压血线，单目标时施放三昧/单法点杀最低法防",
                    Rules = new List<GambitRule>
                    {
                        new GambitRule
                        {
                            // With two or more living non-neutral enemies, the area spell outranks
                            // the single-target rule. The single-target rule has an empty
                            // condition, so it catches every other case where its skill resolves.
                            RuleId = "aoe_magic_sweep",
                            Name = "群体法术面伤压制",
                            Priority = 1,
                            Weight = 100,
                            Condition = new GambitCondition { MinAliveEnemyCount = 2 },
                            Action = new GambitActionSpec { ActionType = GambitActionType.Skill, SkillId = "龙卷雨击", TargetSide = GambitTargetSide.Enemy, TargetPolicy = GambitTargetPolicy.LowestMagDef },
                        },
                        new GambitRule
                        {
                            RuleId = "single_magic_finish",
                            Name = "单体法术收割残血",
                            Priority = 2,
                            Weight = 100,
                            Condition = new GambitCondition(),
                            Action = new GambitActionSpec { ActionType = GambitActionType.Skill, SkillId = "雷击", TargetSide = GambitTargetSide.Enemy, TargetPolicy = GambitTargetPolicy.LowestHp },
                        },
                    },
                    FallbackAction = new GambitActionSpec { ActionType = GambitActionType.NormalAttack, SkillId = "普通攻击", TargetSide = GambitTargetSide.Enemy, TargetPolicy = GambitTargetPolicy.LowestHp },
                },
            };

            // Keys are compared case-insensitively, which the copies in AllProfiles and lookups in
            // GetProfile rely on. A duplicate ProfileId here would make ToDictionary throw during
            // static initialization.
            return builtin.ToDictionary(p => p.ProfileId!, p => p, StringComparer.OrdinalIgnoreCase);
        }

        // === EncounterV2 Metadata Table and Bindings ===

        private static readonly ConditionalWeakTable<BattleUnit, UnitEncounterV2Metadata> UnitMetaTable = new();
        /// <summary>
        /// Both tables key on object identity. Entries disappear when the unit or room is
        /// collected, so nothing needs explicit cleanup.
        /// </summary>
        private static readonly ConditionalWeakTable<BattleRoom, RoomEncounterV2State> RoomStateTable = new();

        /// <summary>
        /// These ExtraData keys mirror bound metadata onto the unit. They let GetUnitRole and other
        /// readers work even when the weak-table lookup misses.
        /// </summary>
        public const string ExtraKeyRole = "encounter_v2_role";
        public const string ExtraKeySlot = "encounter_v2_slot";
        public const string ExtraKeyIsNeutralProtected = "is_neutral_protected";
        public const string ExtraKeyPetTemplateId = "encounter_v2_pet_template_id";
        public const string ExtraKeyGodBeastRebirthTier = "god_beast_rebirth_tier";

        /// <summary>
        /// 全局 Gambit Profile 注册表（ProfileId → GambitProfile）。
        /// 可调用 RegisterOrUpdateProfiles() 注入或覆盖 Profile，所有后续战斗自动使用新 Profile。
        /// </summary>
        private static readonly object ProfileLock = new();
        /// <summary>
        /// Profiles is read and written only inside ProfileLock. AllProfiles hands out copies, so
        /// callers never enumerate the live dictionary.
        /// </summary>
        private static Dictionary<string, GambitProfile> Profiles = BuildBuiltinProfiles();

        /// <summary>
        /// 读取当前全局 Profile 注册表（只读快照）。
        /// </summary>

        public static IReadOnlyDictionary<string, GambitProfile> AllProfiles
        {
            get
            {
                // Each call allocates a fresh copy, so later registrations do not appear in a
                // snapshot already returned.
                lock (ProfileLock) { return new Dictionary<string, GambitProfile>(Profiles, StringComparer.OrdinalIgnoreCase); }
            }
        }

        /// <summary>
        /// 批量注册或热更新 Gambit Profile（传入即覆盖同名 ProfileId 的已有记录）。
        /// </summary>
        public static void RegisterOrUpdateProfiles(IEnumerable<GambitProfile> profiles)
        {
            lock (ProfileLock)
            {
                foreach (var p in profiles)
                {
                    // Null entries and blank ids are silently skipped. Ids are trimmed, and
                    // matching ignores case, so " Default_Mage " replaces the built-in
                    // "default_mage".
                    if (p != null && !string.IsNullOrWhiteSpace(p.ProfileId))
                        Profiles[p.ProfileId!.Trim()] = p;
                }
            }
        }

        /// <summary>
        /// 按 ProfileId 查询已注册的 Gambit Profile。
        /// </summary>
        public static GambitProfile? GetProfile(string? profileId)
        {
            if (string.IsNullOrWhiteSpace(profileId)) return null;
            // The id is trimmed the same way RegisterOrUpdateProfiles trims it, so padded ids
            // still find their profile.
            lock (ProfileLock) { return Profiles.TryGetValue(profileId!.Trim(), out var p) ? p : null; };
        }

        /// <summary>
        /// 从 data/json/encounters_v2/gambit_profiles.json 加载并注册种子 Profile。
        /// </summary>
        public static IReadOnlyDictionary<string, GambitProfile> LoadSeedProfiles(string? relativePath = null)
        {
            var rel = string.IsNullOrWhiteSpace(relativePath)
                ? "data/json/encounters_v2/gambit_profiles.json"
                : relativePath!;
            // The path is tried as given first, and only then through DataPathResolver.
            var fullPath = File.Exists(rel) ? rel : DataPathResolver.ResolveExistingDataFile(rel);
            // A missing file registers nothing. The current registry, built-ins included, is still
            // returned.
            if (File.Exists(fullPath))
            {
                // Malformed JSON makes JsonDocument.Parse throw, so the exception reaches the
                // caller and no profiles from this file are registered.
                using var doc = JsonDocument.Parse(File.ReadAllText(fullPath));
                if (doc.RootElement.TryGetProperty("profiles", out var profilesArr)
                    && profilesArr.ValueKind == JsonValueKind.Array)
                {
                    var loaded = new List<GambitProfile>();
                    foreach (var item in profilesArr.EnumerateArray())
                    {
                        // Each array element is deserialized on its own with default serializer
                        // options, so property names must match case exactly. Elements without a
                        // ProfileId are dropped.
                        var p = JsonSerializer.Deserialize<GambitProfile>(item.GetRawText());
                        if (p != null && !string.IsNullOrWhiteSpace(p.ProfileId)) loaded.Add(p);
                    }
                    // Loaded profiles go through the same locked upsert as runtime registration,
                    // overwriting built-ins with the same id.
                    RegisterOrUpdateProfiles(loaded);
                }
            }
            return AllProfiles;
        }

        /// <summary>
        /// 将 UnitEncounterV2Metadata 绑定到目标 BattleUnit 的 ConditionalWeakTable（GC 自动回收）。
        /// 如果传入 room，同时同步到 RoomEncounterV2State (旧版兼容)。
        /// </summary>
        public static void BindUnitMetadata(BattleUnit unit, UnitEncounterV2Metadata meta, BattleRoom? room = null)
        {
            ArgumentNullException.ThrowIfNull(unit);
            ArgumentNullException.ThrowIfNull(meta);

            // ConditionalWeakTable.Add throws if the key is already present. Removing first makes
            // rebinding a unit replace its metadata instead of failing.
            UnitMetaTable.Remove(unit);
            UnitMetaTable.Add(unit, meta);

            // Role, slot and the neutral flag are copied into ExtraData. The neutral flag is
            // written as 1 or 0, and GetUnitRole checks it before the stored role number.
            unit.ExtraData[ExtraKeyRole] = (int)meta.Role;
            unit.ExtraData[ExtraKeySlot] = meta.SlotIndex;
            unit.ExtraData[ExtraKeyIsNeutralProtected] = meta.Role == SlotRole.NeutralProtected ? 1 : 0;
            // A template id of zero or below is not written, so any earlier value under that key
            // stays.
            if (meta.PetTemplateId > 0)
                unit.ExtraData[ExtraKeyPetTemplateId] = meta.PetTemplateId;

            // Binding a Boss sets IsEliteBoss, so boss checks that test only the flag still see
            // the unit. Binding another role does not clear the flag.
            if (meta.Role == SlotRole.Boss)
                unit.IsEliteBoss = true;

            if (room != null)
            {
                var stateV2 = GetOrCreateRoomState(room);
                // The room copy is keyed by InstanceId. It is consulted only when the per-unit
                // weak table has no entry.
                stateV2.UnitsByInstanceId[unit.InstanceId] = meta;
            }
        }

        /// <summary>
        /// 获取单位的 Metadata（优先从 ConditionalWeakTable，其次从房间状态）。
        /// </summary>
        public static UnitEncounterV2Metadata? GetUnitMetadata(BattleUnit unit, BattleRoom? room = null)
        {
            // The per-unit table takes precedence over the room copy. The two can differ if a unit
            // was rebound without passing the room.
            if (UnitMetaTable.TryGetValue(unit, out var meta))
                return meta;

            // The room lookup does not create state. A room never touched by encounter code yields
            // null.
            if (room != null && RoomStateTable.TryGetValue(room, out var state))
            {
                if (state.UnitsByInstanceId.TryGetValue(unit.InstanceId, out var metaFromState))
                    return metaFromState;
            }
            return null;
        }

        /// <summary>
        /// 获取当前局部战斗的单位分配角色（兼容读取 is_neutral_protected、encounter_v2_role）。
        /// </summary>
        public static SlotRole GetUnitRole(BattleUnit unit, BattleRoom? room = null)
        {
            // Role resolution order: bound metadata first, then the neutral flag, then the stored
            // role number (only if it is a defined enum value). If none apply, IsEliteBoss gives
            // Boss and everything else defaults to Normal.
            if (GetUnitMetadata(unit, room) is { } meta)
                return meta.Role;

            if (unit.ExtraData.TryGetValue(ExtraKeyIsNeutralProtected, out var isNeutral) && isNeutral == 1)
                return SlotRole.NeutralProtected;

            if (unit.ExtraData.TryGetValue(ExtraKeyRole, out var roleVal) && Enum.IsDefined(typeof(SlotRole), roleVal))
                return (SlotRole)roleVal;

            return unit.IsEliteBoss ? SlotRole.Boss : SlotRole.Normal;
        }

        /// <summary>
        /// 获取房间的 EncounterV2 状态（不存在则懒创建）。
        /// </summary>
        public static RoomEncounterV2State GetOrCreateRoomState(BattleRoom room)
        {
            // The state is created on first access and then shared by every later caller for the
            // same room. This includes the focus mark, captured pets and unit metadata.
            if (!RoomStateTable.TryGetValue(room, out var state))
            {
                state = new RoomEncounterV2State();
                RoomStateTable.Add(room, state);
            }
            return state;
        }

        /// <summary>
        /// 获取房间状态（只读）。
        /// </summary>
        public static RoomEncounterV2State? GetRoomState(BattleRoom room)
        {
            // Unlike GetOrCreateRoomState, this returns null for a room without state and never
            // allocates.
            return RoomStateTable.TryGetValue(room, out var state) ? state : null;
        }

        /// <summary>
        /// 列出一方所有单位（含主怪、护卫、宠物、召唤）。
        /// </summary>
        public static IReadOnlyList<BattleUnit> GetUnitsOnSide(BattleRoom room, BattleSide side)
        {
            // Units that appear in the action bar come first, in turn order. They are followed by
            // characters, pets and summons not already listed. Because target ties keep list
            // order, this ordering decides tie-breaks.
            var party = side == BattleSide.Player1 ? room.Player1 : room.Player2;
            var list = new List<BattleUnit>();

            foreach (var unit in room.ActionBarOrder)
            {
                // Contains is used to skip duplicates, so a unit present in both the action bar
                // and a party list appears once. Lookup is linear per insert.
                if (unit.Side == side && !list.Contains(unit)) list.Add(unit);
            }
            foreach (var ch in party.Characters)
            {
                if (!list.Contains(ch)) list.Add(ch);
            }
            foreach (var pet in party.Pets)
            {
                if (!list.Contains(pet)) list.Add(pet);
            }
            foreach (var summon in party.Summons)
            {
                if (!list.Contains(summon)) list.Add(summon);
            }

            return list;
        }

        /// <summary>
        /// 设置本队集火目标（护卫跟进标记）。
        /// </summary>
        public static void SetTeamFocusTarget(BattleRoom room, string? targetInstanceId, int? round = null)
        {
            var state = GetOrCreateRoomState(room);
            state.FocusTargetInstanceId = targetInstanceId;
            // When no round is given, the clamped current round is stored. An explicit round is
            // stored exactly as passed.
            state.FocusTargetRound = round ?? Math.Max(1, room.CurrentRound);
        }

        /// <summary>
        /// 获取房间集火目标（校验是否仍存活可用、且未超时）。
        /// </summary>
        public static BattleUnit? GetActiveTeamFocusTarget(BattleRoom room, BattleSide targetSide = BattleSide.Player1)
        {
            // No room state or a blank id means no focus target. Reading never creates state.
            if (!RoomStateTable.TryGetValue(room, out var state)) return null;
            if (string.IsNullOrWhiteSpace(state.FocusTargetInstanceId)) return null;

            int currentRound = Math.Max(1, room.CurrentRound);
            // A mark is valid only in the round it was set, except that a stored round of 0 is
            // accepted in any round. For example, a mark set in round 3 is ignored in round 4.
            if (state.FocusTargetRound != currentRound && state.FocusTargetRound != 0)
                return null;

            // The marked unit must still be alive, not removed, and on the requested side. The
            // side defaults to Player1.
            return GetUnitsOnSide(room, targetSide)
                .FirstOrDefault(u => u.IsAlive && !u.IsRemoved && u.InstanceId == state.FocusTargetInstanceId);
        }

        // === 中立保护单位判定 ===

        public static NeutralProtectedCheckResult EvaluateNeutralProtectedState(BattleRoom room)
        {
            // Only the Player2 side is examined for protected units and guards.
            var enemySideUnits = GetUnitsOnSide(room, BattleSide.Player2);
            var protectedUnits = enemySideUnits.Where(u => GetUnitRole(u, room) == SlotRole.NeutralProtected).ToList();
            // Without protected units, the hostile count includes every living, non-removed
            // Player2 unit, and no immediate win is signalled.
            if (protectedUnits.Count == 0)
            {
                return new NeutralProtectedCheckResult(
                    HasProtectedUnits: false,
                    ShouldTriggerImmediateAllyWin: false,
                    SurvivedProtectedUnitCount: 0,
                    AliveHostileEnemyCount: enemySideUnits.Count(u => u.IsAlive && !u.IsRemoved),
                    BonusTags: Array.Empty<string>());
            }

            int survivedProtected = protectedUnits.Count(u => u.IsAlive && !u.IsRemoved);
            // Guards here mean every Player2 unit that is not neutral protected.
            int survivedGuard = enemySideUnits.Where(u => GetUnitRole(u, room) != SlotRole.NeutralProtected)
                .Count(u => u.IsAlive && !u.IsRemoved);

            // The immediate ally win needs all guards down and at least one protected unit alive.
            // For example, one protected unit alive with 0 guards gives true and the
            // "rescued_child" tag. One alive guard gives false with no tags.
            bool isProtectedSurvived = survivedGuard == 0 && survivedProtected >= 1;
            var bonusTags = (survivedProtected >= 1 && survivedGuard == 0)
                ? new[] { "rescued_child" }
                : Array.Empty<string>();

            return new NeutralProtectedCheckResult(
                HasProtectedUnits: true,
                ShouldTriggerImmediateAllyWin: isProtectedSurvived,
                SurvivedProtectedUnitCount: survivedProtected,
                AliveHostileEnemyCount: survivedGuard,
                BonusTags: bonusTags);
        }

        public static void RecordCapturedPetTemplate(BattleRoom room, string? petTemplateId)
        {
            // Blank ids are ignored, and others are trimmed before being stored.
            if (string.IsNullOrWhiteSpace(petTemplateId)) return;
            var state = GetOrCreateRoomState(room);
            state.CapturedPetTemplateIds.Add(petTemplateId!.Trim());
        }

        public static void RecordCapturedPetTemplate(BattleRoom room, int petTemplateId)
        {
            // Zero and negative ids are ignored. Positive ids are stored as their decimal string,
            // so both overloads feed the same collection in the same form.
            if (petTemplateId <= 0) return;
            var state = GetOrCreateRoomState(room);
            state.CapturedPetTemplateIds.Add(petTemplateId.ToString());
        }

        /// <summary>
        /// 战斗结算时汇总生成 BattleEndedEvent。
        /// </summary>
        public static BattleEndedEvent BuildBattleEndedEvent(
            BattleRoom room,
            string battleId,
            long accountId,
            string winner,
            IReadOnlyList<string>? capturedPetTemplateIdsOverride = null,
            IReadOnlyList<long>? participantAccountIds = null,
            bool isEscaped = false,
            IReadOnlyDictionary<long, BattleAccountMetrics>? participantMetrics = null)
        {
            // This creates room state if it is missing. A room with no recorded encounter data
            // still produces an event, using default state values.
            var state = GetOrCreateRoomState(room);
            var neutralResult = EvaluateNeutralProtectedState(room);

            // 机制怪判定：满足条件时立刻己方胜利
            var mechanismResult = MechanismGhostAffixEvaluator.EvaluateMechanismWinOrEscape(room);
            // Victory is declared by an "Ally" winner string, or by either the neutral-protected
            // rule or the mechanism evaluator signalling an immediate ally win.
            bool isAllyWin = string.Equals(winner, "Ally", StringComparison.OrdinalIgnoreCase) ||
                             (neutralResult.ShouldTriggerImmediateAllyWin || mechanismResult.ImmediateAllyWin);

            var allAllies = GetUnitsOnSide(room, BattleSide.Player1);
            // Story-scripted battles never count as a wipe. Otherwise, a wipe is an "Enemy"
            // winner, or a non-victory where Player1 has units and every one of them is dead.
            bool isRoomWipe = !state.BattleRules.IsStoryScriptedBattle && (string.Equals(winner, "Enemy", StringComparison.OrdinalIgnoreCase) ||
                             (!isAllyWin && allAllies.Count > 0 && allAllies.All(u => !u.IsAlive)));

            IReadOnlyList<long>? participantIds = participantAccountIds;
            IReadOnlyDictionary<long, BattleAccountMetrics>? metricsMap = participantMetrics;

            // Participants are derived from units only when the caller passed no list, or an empty
            // one.
            if ((participantIds == null || participantIds.Count == 0))
            {
                var seen = new HashSet<long>();
                var derived = new List<long>();
                var killsByAccount = new Dictionary<long, int>();

                foreach (var ally in allAllies)
                {
                    long resolved = 0;
                    // Each ally's account comes from "account_id", or from "owner_account_id" when
                    // the first is missing or not positive. Units without either are skipped.
                    if (ally.ExtraData.TryGetValue("account_id", out var acc) && acc > 0)
                        resolved = acc;
                    else if (ally.ExtraData.TryGetValue("owner_account_id", out var own) && own > 0)
                        resolved = own;

                    if (resolved <= 0) continue;
                    var accId = resolved;
                    if (seen.Add(accId)) derived.Add(accId);
                    // The per-account value passed to the metrics as the third field counts that
                    // account's allied units that are still alive.
                    if (ally.IsAlive)
                        killsByAccount[accId] = killsByAccount.GetValueOrDefault(accId) + 1;
                }

                if (derived.Count > 0)
                {
                    // The calling account is inserted at the front if it is not already derived.
                    // For example, derived [7] with accountId 9 becomes [9, 7]. The inserted
                    // account gets 0 for the living-unit count.
                    if (accountId > 0 && seen.Add(accountId))
                        derived.Insert(0, accountId);

                    participantIds = derived;
                    // Caller-supplied metrics are kept as given. Built metrics use 0 for the first
                    // two values and carry the escape flag.
                    if (metricsMap == null)
                    {
                        var built = new Dictionary<long, BattleAccountMetrics>(derived.Count);
                        foreach (var id in derived)
                        {
                            built[id] = new BattleAccountMetrics(
                                0L,
                                0L,
                                killsByAccount.GetValueOrDefault(id),
                                isEscaped);
                        }
                        metricsMap = built;
                    }
                }
            }

            // An explicit captured-pet list replaces the recorded one entirely, rather than being
            // merged with it.
            var capturedIds = capturedPetTemplateIdsOverride ?? state.CapturedPetTemplateIds;
            // The encounter id falls back to the room id, then to "wild", when the earlier values
            // are blank.
            var encounterId = !string.IsNullOrWhiteSpace(state.EncounterId)
                ? state.EncounterId
                : !string.IsNullOrWhiteSpace(room.RoomId)
                    ? room.RoomId
                    : "wild";
            var spawnGroupId = string.IsNullOrWhiteSpace(state.SpawnGroupId) ? null : state.SpawnGroupId.Trim();
            var defeatedArchetypes = new List<string>();
            var defeatedTemplateIds = new List<string>();
            foreach (var enemy in GetUnitsOnSide(room, BattleSide.Player2))
            {
                // Only dead, non-neutral enemies with bound metadata contribute archetype and
                // template ids. Blank ids are skipped and others are trimmed.
                if (enemy.IsAlive || GetUnitRole(enemy, room) == SlotRole.NeutralProtected) continue;
                if (GetUnitMetadata(enemy, room) is not { } meta) continue;
                if (!string.IsNullOrWhiteSpace(meta.UnitTemplateId))
                    defeatedTemplateIds.Add(meta.UnitTemplateId!.Trim());
                if (!string.IsNullOrWhiteSpace(meta.ArchetypeId))
                    defeatedArchetypes.Add(meta.ArchetypeId!.Trim());
            }

            int rebirthTier = 0;
            foreach (var ally in allAllies)
            {
                // Each ally contributes through the first of the three keys whose value exceeds
                // the current maximum. Because these are else-if steps, a later key is checked
                // only when an earlier key is missing or not larger than the maximum. The event
                // carries the highest tier found.
                if (ally.ExtraData.TryGetValue(ExtraKeyGodBeastRebirthTier, out var tier) && tier > rebirthTier) rebirthTier = tier;
                else if (ally.ExtraData.TryGetValue("rebirth_tier", out var tier2) && tier2 > rebirthTier) rebirthTier = tier2;
                else if (ally.ExtraData.TryGetValue("神兽转生", out var tier3) && tier3 > rebirthTier) rebirthTier = tier3;
            }

            var bonusTags = MechanismGhostAffixEvaluator.BuildBattleEndBonusTags(room, state, isAllyWin, isRoomWipe, neutralResult.BonusTags);

            // A blank battleId falls back to the room id. A blank source tag is sent as null.
            return new BattleEndedEvent(
                BattleId: string.IsNullOrWhiteSpace(battleId) ? room.RoomId : battleId,
                AccountId: accountId,
                EncounterId: encounterId,
                IsVictory: isAllyWin,
                IsWipe: isRoomWipe,
                TurnCount: state.GetTotalCumulativeRound(room),
                KilledArchetypeIds: defeatedArchetypes,
                SurvivedProtectedUnitCount: neutralResult.SurvivedProtectedUnitCount,
                ActiveGodBeastRebirthTier: rebirthTier,
                SourceTag: string.IsNullOrWhiteSpace(state.SourceTag) ? null : state.SourceTag,
                BonusTags: bonusTags,
                CapturedPetTemplateIds: capturedIds,
                SpawnGroupId: spawnGroupId,
                KilledUnitTemplateIds: defeatedTemplateIds,
                ParticipantAccountIds: participantIds,
                IsEscaped: isEscaped,
                ParticipantMetrics: metricsMap);
        }
        // === EncounterV2 AI 规则评估 ===

        public static bool TrySelectAction(
            BattleUnit actor,
            BattleRoom room,
            Random? rng,
            out BattleAction? action)
        {
            // A null action with a false return tells the caller that no gambit decision was made
            // for this actor.
            action = null;
            var meta = GetUnitMetadata(actor, room);
            var role = GetUnitRole(actor, room);

            // Neutral protected units always defend, whatever profile they are bound to.
            if (role == SlotRole.NeutralProtected)
            {
                action = new BattleAction
                {
                    Type = BattleActionType.Defend,
                    SkillId = string.Empty,
                    TargetInstanceId = actor.InstanceId,
                    TargetIds = new List<string> { actor.InstanceId },
                };
                return true;
            }

            var profileId = meta?.GambitProfileId;
            var profile = GetProfile(profileId);
            // Without a registered profile for the unit's metadata, no gambit action is produced.
            if (profile == null) return false;

            if (meta == null)
            {
                meta = new UnitEncounterV2Metadata
                {
                    Role = role,
                    GambitProfileId = profile.ProfileId,
                };
            }

            var roomState = GetOrCreateRoomState(room);
            // Rules are grouped by ascending Priority. GroupBy keeps the order in which keys first
            // appear, so lower numbers are tried first. A later group is reached only if no rule
            // in every earlier group both passes its condition and resolves a skill and target.
            var orderedRules = profile.Rules.OrderBy(r => r.Priority);
            var priorityGroups = orderedRules.GroupBy(r => r.Priority);

            foreach (var group in priorityGroups)
            {
                var candidates = new List<(GambitRule Rule, string ResolvedSkillName, BattleUnit Target)>();
                foreach (var rule in group)
                {
                    // A rule must pass its conditions and also resolve a usable skill and target.
                    // A rule that passes but has its skill on cooldown drops out without blocking
                    // the rest of its group.
                    if (!EvaluateCondition(rule, actor, room, meta, roomState)) continue;
                    if (!TryResolveRuleActionAndTarget(rule.Action, actor, room, roomState, rng, out var resolvedSkillName, out var target))
                        continue;

                    candidates.Add((rule, resolvedSkillName, target!));
                }

                if (candidates.Count > 0)
                {
                    var chosen = PickWeightedCandidate(candidates, rng);
                    // The mark is applied before the cast counter is updated and the action is
                    // built. This ensures guards acting later in the same round see it.
                    ApplyFocusMarkIfRequested(chosen.Rule.Action, actor, role, room, roomState, chosen.Target);

                    var ruleKey = string.IsNullOrWhiteSpace(chosen.Rule.RuleId) ? $"{chosen.Rule.Priority}:{chosen.Rule.Action.SkillId}" : chosen.Rule.RuleId!;
                    // Only the chosen rule's counter grows. This is what MaxCastsPerBattle
                    // compares against on later turns.
                    meta.RuleCastCounts[ruleKey] = meta.RuleCastCounts.GetValueOrDefault(ruleKey, 0) + 1;

                    action = BuildBattleAction(actor, chosen.Rule.Action, chosen.ResolvedSkillName, chosen.Target);
                    return true;
                }
            }

            // The fallback ignores conditions and never touches cast counters. It can still fail,
            // for example when no enemy is targetable, and then false is returned.
            if (TryResolveRuleActionAndTarget(profile.FallbackAction, actor, room, roomState, rng, out var fallbackSkillName, out var fallbackTarget))
            {
                ApplyFocusMarkIfRequested(profile.FallbackAction, actor, role, room, roomState, fallbackTarget!);
                action = BuildBattleAction(actor, profile.FallbackAction, fallbackSkillName, fallbackTarget!);
                return true;
            }

            return false;
        }
    }
}
