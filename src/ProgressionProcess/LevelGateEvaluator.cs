/*
 * Works out level caps, the experience each level costs, and an overflow reservoir for experience
 * earned beyond a cap, using a list of gate definitions and the set of gate cap levels already
 * broken. EvaluateExpGain raises the level while it is under the active cap, holds the bar full at
 * the cap, moves any excess into the reservoir up to a ceiling and reports the rest as dropped.
 * EvaluateBreakthrough checks a target gate in a fixed order, then adds it to the broken set,
 * resolves the new cap and feeds the whole reservoir back through EvaluateExpGain under that cap.
 * None of the methods changes its inputs; each returns its outcome as a result record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordemex.SharedLogic.ProgressionProcess
{
    /// <summary>
    /// 水闸破境与溢出经验逻辑评估器。
    /// </summary>
    public static class LevelGateEvaluator
    {
        /// <summary>
        /// 计算指定等级升至下一级所需的经验值：(L * L) * 100。
        /// </summary>
        public static long GetRequiredExpForNextLevel(int currentLevel)
        {
            // Levels below 1 are priced as level 1, so level 0 or a negative level costs 100.
            int safeLevel = Math.Max(1, currentLevel);
            // The cast to long comes before the multiplications, so large levels do not overflow
            // int. For example, level 5 gives 5*5*100 = 2500, and level 10000 gives
            // 10,000,000,000.
            return (long)safeLevel * safeLevel * 100;
        }

        /// <summary>
        /// 解析当前存档可修炼的上限等级（基于已解封的水闸编号集合）。
        /// </summary>
        public static int ResolveCurrentCapLevel(
            IReadOnlyList<LevelGateDefinition> gates,
            IReadOnlyCollection<int> unlockedGateCapLevels)
        {
            if (gates.Count == 0)
            {
                // With no gates configured, the cap falls back to 9.
                return 9;
            }

            // Sorting by CapLevel makes the first unbroken gate the lowest one still blocking,
            // whatever the list order. For example, gates 9, 19 and 29 with {9} unlocked give a
            // cap of 19.
            var sortedGates = gates.OrderBy(g => g.CapLevel).ToList();
            foreach (var gate in sortedGates)
            {
                if (!unlockedGateCapLevels.Contains(gate.CapLevel))
                {
                    return gate.CapLevel;
                }
            }

            // Every gate is broken here. The cap becomes the highest gate's NextCapLevel, or its
            // own CapLevel when NextCapLevel is zero or negative; for example, a top gate of 29
            // with NextCapLevel 39 gives 39.
            return sortedGates[sortedGates.Count - 1].NextCapLevel > 0 
                ? sortedGates[sortedGates.Count - 1].NextCapLevel 
                : sortedGates[sortedGates.Count - 1].CapLevel;
        }

        /// <summary>
        /// 根据当前等级上限查找对应的水闸定义。
        /// </summary>
        public static LevelGateDefinition? FindGateByCapLevel(
            IReadOnlyList<LevelGateDefinition> gates,
            int capLevel)
        {
            // A linear scan returns the first gate whose CapLevel matches, so later duplicates are
            // ignored; it returns null when none matches.
            for (int i = 0; i < gates.Count; i++)
            {
                if (gates[i].CapLevel == capLevel)
                {
                    return gates[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 计算溢出经验容器最大上限（Ceiling = RequiredExp * Multiplier）。
        /// </summary>
        public static long ComputeMaxOverflowReservoirExp(
            int currentCapLevel,
            LevelGateDefinition? activeGate,
            double fallbackMultiplier = 3.0)
        {
            // The gate's multiplier is used only when a gate was found and its multiplier is
            // positive. Otherwise the fallback applies, raised to at least 1.0.
            double multiplier = activeGate != null && activeGate.OverflowExpCapMultiplier > 0
                ? activeGate.OverflowExpCapMultiplier
                : Math.Max(1.0, fallbackMultiplier);

            long requiredExp = GetRequiredExpForNextLevel(currentCapLevel);
            // The ceiling is never below one level's cost. For example, cap 9 with multiplier 3.0
            // gives 8100 * 3 = 24300, while a gate multiplier of 0.5 gives 4050, which Max lifts
            // back to 8100.
            return Math.Max(requiredExp, (long)Math.Round(requiredExp * multiplier));
        }

        /// <summary>
        /// 评估击杀/任务经验增加过程，自动处理升级、封顶溢出、溢出容器装填以及超限丢弃。
        /// </summary>
        public static LevelGateExpEvaluationResult EvaluateExpGain(
            int currentLevel,
            long currentExp,
            long currentOverflowReservoirExp,
            long addedExp,
            int currentGateCapLevel,
            IReadOnlyList<LevelGateDefinition> gates,
            double fallbackOverflowMultiplier = 3.0)
        {
            // A zero or negative gain changes nothing, but the result still carries the ceiling,
            // the cap-block state and the gate flag. The inputs are returned without the clamping
            // applied below.
            if (addedExp <= 0)
            {
                var currentGate = FindGateByCapLevel(gates, currentGateCapLevel);
                long maxCeiling = ComputeMaxOverflowReservoirExp(currentGateCapLevel, currentGate, fallbackOverflowMultiplier);

                return new LevelGateExpEvaluationResult(
                    OldLevel: currentLevel,
                    NewLevel: currentLevel,
                    OldExp: currentExp,
                    NewCurrentExp: currentExp,
                    OldOverflowReservoirExp: currentOverflowReservoirExp,
                    NewOverflowReservoirExp: currentOverflowReservoirExp,
                    AbsorbedExpAmount: 0,
                    DroppedExpAmount: 0,
                    MaxAllowedReservoirExp: maxCeiling,
                    CapBlockTriggered: currentLevel >= currentGateCapLevel,
                    CurrentGateCapLevel: currentGateCapLevel,
                    PendingGateFlag: currentGate?.RequiredStoryFlag);
            }

            // Negative levels, bars and reservoirs are clamped to 1 or 0 before the gain is added.
            int workingLevel = Math.Max(1, currentLevel);
            long accumulatedExp = Math.Max(0, currentExp) + addedExp;
            long reservoirExp = Math.Max(0, currentOverflowReservoirExp);

            // 1. 普通正常升级阶段
            while (workingLevel < currentGateCapLevel)
            {
                // Each step pays the cost of the level being left, and the remainder carries
                // forward. For example, level 1 with 0 exp gaining 600 pays 100 to reach level 2
                // and 400 to reach level 3, leaving 100, which is short of the 900 that level 3
                // needs.
                long requiredNext = GetRequiredExpForNextLevel(workingLevel);
                if (accumulatedExp < requiredNext)
                {
                    break;
                }
                accumulatedExp -= requiredNext;
                workingLevel++;
            }

            // The ceiling is computed even when the cap is not reached, so every result carries
            // MaxAllowedReservoirExp.
            var activeGate = FindGateByCapLevel(gates, currentGateCapLevel);
            long ceiling = ComputeMaxOverflowReservoirExp(currentGateCapLevel, activeGate, fallbackOverflowMultiplier);

            long absorbedAmount = 0;
            long droppedAmount = 0;
            bool capBlockTriggered = false;

            // 2. 封顶溢出阶段
            if (workingLevel >= currentGateCapLevel)
            {
                // This is also reached when the character already starts above the cap; the loop
                // is skipped and the level is kept, not lowered.
                capBlockTriggered = true;
                // At the cap, the bar may hold at most the cost of the cap level itself, so it
                // stays full without advancing the level.
                long maxExpInCurrentBar = GetRequiredExpForNextLevel(currentGateCapLevel);

                // Only experience beyond a full bar spills over; a bar at or under the limit is
                // left as is.
                if (accumulatedExp > maxExpInCurrentBar)
                {
                    long overflowPool = accumulatedExp - maxExpInCurrentBar;
                    accumulatedExp = maxExpInCurrentBar;

                    // 吸附能塞进溢出容器的经验
                    long spaceAvailable = Math.Max(0, ceiling - reservoirExp);
                    // For example, with cap 9 the bar limit is 8100. Accumulating 9000 with a
                    // reservoir of 24000 and a ceiling of 24300 gives an overflow of 900, of which
                    // 300 is absorbed and 600 dropped. A reservoir already at or above the ceiling
                    // absorbs nothing.
                    absorbedAmount = Math.Min(overflowPool, spaceAvailable);
                    reservoirExp += absorbedAmount;

                    // 由于封顶直接丢掉的溢出经验
                    droppedAmount = overflowPool - absorbedAmount;
                }
            }

            return new LevelGateExpEvaluationResult(
                OldLevel: currentLevel,
                NewLevel: workingLevel,
                OldExp: currentExp,
                NewCurrentExp: accumulatedExp,
                OldOverflowReservoirExp: currentOverflowReservoirExp,
                NewOverflowReservoirExp: reservoirExp,
                AbsorbedExpAmount: absorbedAmount,
                DroppedExpAmount: droppedAmount,
                MaxAllowedReservoirExp: ceiling,
                CapBlockTriggered: capBlockTriggered,
                CurrentGateCapLevel: currentGateCapLevel,
                PendingGateFlag: activeGate?.RequiredStoryFlag);
        }

        /// <summary>
        /// 评估执行破闸/突破操作的前置验证、判定与资源清算，并返回结果。
        /// </summary>
        public static LevelGateBreakthroughResult EvaluateBreakthrough(
            int characterLevel,
            long characterCurrentExp,
            long overflowReservoirExp,
            int targetGateCapLevel,
            bool hasRequiredStoryFlag,
            IReadOnlyList<LevelGateDefinition> gates,
            IReadOnlyCollection<int> alreadyUnlockedGates,
            double fallbackOverflowMultiplier = 3.0)
        {
            // The checks run in order: gate exists, not already broken, level reached, story flag
            // held. The first failure returns the level and exp unchanged.
            var gate = FindGateByCapLevel(gates, targetGateCapLevel);
            if (gate == null)
            {
                return new LevelGateBreakthroughResult(
                    IsBreakthroughSuccess: false,
                    FailReasonCode: "GATE_NOT_FOUND",
                    SystemMessageZh: $"未找到 {targetGateCapLevel} 级水闸定义。",
                    BrokenGateCapLevel: targetGateCapLevel,
                    NewCurrentCapLevel: targetGateCapLevel,
                    RealmNameZh: string.Empty,
                    AbsorbedReservoirExpAmount: 0,
                    NewCharacterLevel: characterLevel,
                    NewCharacterCurrentExp: characterCurrentExp,
                    NewlyUnlockedPermissions: Array.Empty<string>());
            }

            // An already-broken gate still fails, but the result reports the cap resolved from the
            // current set and the gate's permissions.
            if (alreadyUnlockedGates.Contains(targetGateCapLevel))
            {
                int newCap = ResolveCurrentCapLevel(gates, alreadyUnlockedGates);
                return new LevelGateBreakthroughResult(
                    IsBreakthroughSuccess: false,
                    FailReasonCode: "GATE_ALREADY_UNLOCKED",
                    SystemMessageZh: $"{targetGateCapLevel} 级水闸已突破，无需重复破闸。",
                    BrokenGateCapLevel: targetGateCapLevel,
                    NewCurrentCapLevel: newCap,
                    RealmNameZh: gate.RealmNameZh,
                    AbsorbedReservoirExpAmount: 0,
                    NewCharacterLevel: characterLevel,
                    NewCharacterCurrentExp: characterCurrentExp,
                    NewlyUnlockedPermissions: gate.UnlockedPermissions);
            }

            // The character must stand at the gate's cap level or above it.
            if (characterLevel < gate.CapLevel)
            {
                return new LevelGateBreakthroughResult(
                    IsBreakthroughSuccess: false,
                    FailReasonCode: "LEVEL_NOT_REACHED",
                    SystemMessageZh: $"当前角色等级 {characterLevel} 尚未达到水闸等级 {gate.CapLevel}。",
                    BrokenGateCapLevel: targetGateCapLevel,
                    NewCurrentCapLevel: gate.CapLevel,
                    RealmNameZh: gate.RealmNameZh,
                    AbsorbedReservoirExpAmount: 0,
                    NewCharacterLevel: characterLevel,
                    NewCharacterCurrentExp: characterCurrentExp,
                    NewlyUnlockedPermissions: Array.Empty<string>());
            }

            // The caller decides whether the flag is held; the gate's flag and quest id are only
            // shown in the message.
            if (!hasRequiredStoryFlag)
            {
                return new LevelGateBreakthroughResult(
                    IsBreakthroughSuccess: false,
                    FailReasonCode: "STORY_FLAG_MISSING",
                    SystemMessageZh: $"尚未完成突破前置主线节点（需解锁标记：{gate.RequiredStoryFlag} / {gate.RequiredBossOrQuestId}）。",
                    BrokenGateCapLevel: targetGateCapLevel,
                    NewCurrentCapLevel: gate.CapLevel,
                    RealmNameZh: gate.RealmNameZh,
                    AbsorbedReservoirExpAmount: 0,
                    NewCharacterLevel: characterLevel,
                    NewCharacterCurrentExp: characterCurrentExp,
                    NewlyUnlockedPermissions: Array.Empty<string>());
            }

            // 1. 条件满足，正式执行解闸资源清算
            var newGatesSet = new HashSet<int>(alreadyUnlockedGates) { gate.CapLevel };
            // The set is a copy of the input with this gate added, so the caller's collection is
            // left untouched and a repeated entry collapses.
            int newCapLevel = ResolveCurrentCapLevel(gates, newGatesSet);

            // 2. 清算溢出容器中的经验
            long availableOverflow = Math.Max(0, overflowReservoirExp);
            // The reservoir is replayed from an empty reservoir as a fresh gain under the new cap,
            // so the character can level again right away. Only the new level and bar are taken
            // from evalResult.
            var evalResult = EvaluateExpGain(
                currentLevel: characterLevel,
                currentExp: characterCurrentExp,
                currentOverflowReservoirExp: 0,
                addedExp: availableOverflow,
                currentGateCapLevel: newCapLevel,
                gates: gates,
                fallbackOverflowMultiplier: fallbackOverflowMultiplier);

            // AbsorbedReservoirExpAmount reports the whole clamped reservoir handed in, whatever
            // the replay did with it.
            return new LevelGateBreakthroughResult(
                IsBreakthroughSuccess: true,
                FailReasonCode: null,
                SystemMessageZh: $"成功突破 {gate.CapLevel} 级水闸【{gate.RealmNameZh}】，等级上限提升至 {newCapLevel} 级！",
                BrokenGateCapLevel: gate.CapLevel,
                NewCurrentCapLevel: newCapLevel,
                RealmNameZh: gate.RealmNameZh,
                AbsorbedReservoirExpAmount: availableOverflow,
                NewCharacterLevel: evalResult.NewLevel,
                NewCharacterCurrentExp: evalResult.NewCurrentExp,
                NewlyUnlockedPermissions: gate.UnlockedPermissions);
        }
    }
}
