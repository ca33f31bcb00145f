/*
 * Creates and advances a grid-based extraction run held in one mutable ExtractionInstanceState.
 * BuildInitialInstanceState draws spawn, portals, chests and patrols from seeded shuffles of
 * candidate pools, recording each chosen tile in an occupied set so later picks avoid it. Each
 * call of StepStealthAndPatrols advances one tick: it drains the countdown, raises or clears each
 * patrol's alert by distance to the player, moves calm patrols and then asks
 * TryExecuteDynamicRespawn for a new wave. Chest and portal actions go through a channel: a Start
 * method stores it, movement or battle flags it interrupted, and TryCompleteChannel clears it only
 * when every check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordemex.SharedLogic.ExtractionProcess
{
    /// <summary>
    /// 【沙吒 · 步频轮询隐身巡逻、实时遭遇拦截与动态重生引擎】
    ///
    /// 【核心驱动机制】：以步频轮询 (Tick-Step) 推进倒计时，巡逻怪在两端锚点之间交替折返巡逻；
    /// 当队伍踏入其警戒/仇恨半径时累积警戒状态并推流前端，警戒满值或贴脸即触发遭遇战并打断读条。
    /// 同时按固定间隔以保底距离确定性地刷新新宝箱与新巡逻怪。
    /// </summary>
    public static class ExtractionStealthEvaluator
    {
        /// <summary>
        /// The same seed and config give the same layout, because every random pick comes from one
        /// xorshift state threaded through the shuffles in a fixed order: spawn, portals, chests,
        /// patrols. Adding a draw or reordering these steps moves every later placement.
        /// </summary>
        public static ExtractionInstanceState BuildInitialInstanceState(ulong runId, long accountId, long characterId, string tierId, uint fixedSeed, SoudacheConfigDocument config, long currentTickMs = 0)
        {
            ArgumentNullException.ThrowIfNull(config);
            var rules = config.Rules;
            var anchors = config.MapAnchors;

            // A zero xorshift state stays zero forever, so seed 0 is replaced for drawing; the
            // stored FixedSeed keeps the caller's value.
            uint rngState = fixedSeed == 0 ? 20261113 : fixedSeed;

            var occupiedTiles = new HashSet<GridCoord>();

            var spawnCandidates = anchors.SpawnCandidates.Count > 0 ? anchors.SpawnCandidates : new List<GridCoord> { new GridCoord(10, 10) };
            var chosenSpawn = spawnCandidates[(int)(NextUInt(ref rngState) % (uint)spawnCandidates.Count)];
            occupiedTiles.Add(chosenSpawn);

            // At least one portal is requested, but the loop below stops at the pool size, so a
            // short pool yields fewer portals.
            int portalsCount = Math.Max(1, rules.ExtractionPortalCount);
            // The pool lists configured points first and fixed fallbacks after, but the shuffle
            // runs over all of them, so fallback points can be picked even when enough configured
            // ones exist.
            var portalPool = BuildPortalCandidatePool(anchors.PortalCandidates, occupiedTiles);
            ShuffleDeterministic(portalPool, ref rngState);

            var chosenPortals = new List<ExtractionPortalNode>(portalsCount);
            var portalNames = new[] { "乾元撤离法阵", "坤舆撤离法阵", "太虚撤离法阵", "玄冥撤离法阵" };
            for (int i = 0; i < portalsCount && i < portalPool.Count; i++)
            {
                var pt = portalPool[i];
                occupiedTiles.Add(pt);
                chosenPortals.Add(new ExtractionPortalNode
                {
                    PortalId = $"portal_{i + 1}",
                    DisplayName = portalNames[i % portalNames.Length],
                    Position = pt,
                    IsActive = true
                });
            }

            // Counts are split so there is at least one coffin and the three counts sum to the
            // total. With 10 chests, 2 coffins and 5 jades configured the split is 2, 5, 3; with 0
            // coffins configured it becomes 1, 5, 4.
            int totalChests = Math.Max(1, rules.InitialChestCount);
            int cCoffins = Math.Clamp(rules.InitialPrimordialCoffinCount, 1, totalChests);
            int cJades = Math.Clamp(rules.InitialJadeBoxCount, 0, Math.Max(0, totalChests - cCoffins));
            int cWoods = Math.Max(0, totalChests - cCoffins - cJades);

            // Grades are listed best first and paired with the shuffled tiles by index, so the
            // counts are fixed but which tile gets the coffin is random.
            var chestGrades = new List<ExtractionChestGrade>(totalChests);
            for (int i = 0; i < cCoffins; i++) chestGrades.Add(ExtractionChestGrade.PrimordialCoffin);
            for (int i = 0; i < cJades; i++) chestGrades.Add(ExtractionChestGrade.JadeBox);
            for (int i = 0; i < cWoods; i++) chestGrades.Add(ExtractionChestGrade.WoodenBox);
            // Asking for 20 spare tiles makes the fallback grid pad the pool beyond the chest
            // count, so grid tiles can win over configured anchors after the shuffle.
            var chestPool = BuildChestCandidatePool(anchors.ChestCandidates, occupiedTiles, totalChests + 20);
            ShuffleDeterministic(chestPool, ref rngState);

            var chosenChests = new List<ExtractionChestNode>(totalChests);
            for (int i = 0; i < totalChests && i < chestPool.Count; i++)
            {
                var ct = chestPool[i];
                occupiedTiles.Add(ct);
                chosenChests.Add(new ExtractionChestNode
                {
                    ChestId = $"chest_w0_{i + 1:D2}",
                    Grade = chestGrades[i],
                    Position = ct,
                    IsOpened = false,
                    SpawnWaveIndex = 0
                });
            }

            // Same split as the chests: at least one boss, elites clamped to what remains, and
            // normals take the rest.
            int totalPatrols = Math.Max(1, rules.InitialPatrolCount);
            int pBosses = Math.Clamp(rules.InitialBossPatrolCount, 1, totalPatrols);
            int pElites = Math.Clamp(rules.InitialElitePatrolCount, 0, Math.Max(0, totalPatrols - pBosses));
            int pNormals = Math.Max(0, totalPatrols - pBosses - pElites);

            var patrolRanks = new List<ExtractionPatrolRank>(totalPatrols);
            for (int i = 0; i < pBosses; i++) patrolRanks.Add(ExtractionPatrolRank.Boss);
            for (int i = 0; i < pElites; i++) patrolRanks.Add(ExtractionPatrolRank.Elite);
            for (int i = 0; i < pNormals; i++) patrolRanks.Add(ExtractionPatrolRank.Normal);

            // 直接选取地图锚点内建好的双向巡逻路线，避免分散单点造成无尽磨盘往返跑
            var routesPool = BuildPatrolRouteCandidatePool(anchors.PatrolRoutes, occupiedTiles, chosenSpawn, totalPatrols + 12);
            // Route starts lie more than 8.5 tiles from spawn. Only the start tile is marked
            // occupied, so paths and end anchors may cross other nodes. Generated routes are
            // capped in tries, so a crowded map can yield fewer patrols than requested.
            ShuffleDeterministic(routesPool, ref rngState);

            var chosenPatrols = new List<ExtractionPatrolNode>(totalPatrols);
            for (int i = 0; i < totalPatrols && i < routesPool.Count; i++)
            {
                var rt = routesPool[i];
                occupiedTiles.Add(rt.Start);
                chosenPatrols.Add(new ExtractionPatrolNode
                {
                    SpawnId = $"patrol_w0_{i + 1:D2}",
                    Rank = patrolRanks[i],
                    EncounterId = ResolveEncounterIdForRank(patrolRanks[i]),
                    Position = rt.Start,
                    StartAnchor = rt.Start,
                    EndAnchor = rt.End,
                    MovingTowardsEnd = true,
                    AccumulatedAlertMs = 0,
                    IsAlerted = false,
                    IsDefeated = false,
                    SpawnWaveIndex = 0
                });
            }

            // A blank tier id falls back to normal_tomb. Respawn timing starts from zero, so the
            // first wave comes due one interval into the run.
            return new ExtractionInstanceState
            {
                RunId = runId,
                AccountId = accountId,
                CharacterId = characterId,
                TierId = string.IsNullOrWhiteSpace(tierId) ? "normal_tomb" : tierId,
                FixedSeed = fixedSeed,
                ConfigVersion = config.SchemaVersion,
                SpawnPoint = chosenSpawn,
                PlayerPosition = chosenSpawn,
                CreatedAtTickMs = currentTickMs,
                ElapsedMs = 0,
                RemainingSeconds = rules.RunDurationSeconds,
                LastRespawnAtMs = 0,
                RespawnWavesTriggered = 0,
                Status = ExtractionRunStatus.Active,
                Chests = chosenChests,
                Patrols = chosenPatrols,
                Portals = chosenPortals
            };
        }

        /// <summary>
        /// The countdown is handled first, and a timeout returns before any patrol or respawn work.
        /// Otherwise every undefeated patrol is checked against the player's current tile, then a
        /// wave is attempted. This method sets IsInBattle but never clears it. triggeredId and the
        /// encounter id come from the first patrol, in list order, that forced battle this step.
        /// </summary>
        public static StealthStepEvaluationResult StepStealthAndPatrols(ExtractionInstanceState state, SoudacheConfigDocument config, int stepMs = 200, bool advancePatrolMovement = false)
        {
            ArgumentNullException.ThrowIfNull(state);
            ArgumentNullException.ThrowIfNull(config);
            var rules = config.Rules;

            int resolvedStepMs = Math.Max(1, stepMs);
            var alertPushes = new List<ExtractionAlertStatePush>();
            bool newlyTriggered = false;
            string? triggeredId = null;
            string? forcedBattleEncounterId = null;
            bool battleInterrupted = false;

            // A frozen countdown skips both the time advance and the timeout check, and because
            // respawns key off ElapsedMs, no wave can come due while it is frozen.
            if (!state.F2State.FreezeCountdown)
            {
                state.ElapsedMs += resolvedStepMs;
                int totalMs = Math.Max(1, rules.RunDurationSeconds) * 1000;
                int remainingMs = Math.Max(0, totalMs - state.ElapsedMs);
                // Rounded up, so 1500 ms left shows 2 seconds, and 0 appears only once time is
                // fully spent.
                state.RemainingSeconds = (int)Math.Ceiling(remainingMs / 1000.0);

                if (remainingMs <= 0)
                {
                    var channel = state.ActiveChannel;
                    if (channel != null && !channel.IsInterrupted) { InterruptChannel(state, "run_timeout"); battleInterrupted = true; }
                    // The final flag marks the timeout; pushes are empty and counts are zero
                    // because nothing else ran.
                    return new StealthStepEvaluationResult(alertPushes, false, null, null, battleInterrupted, 0, 0, true);
                }
            }

            int alertRadius = Math.Max(1, rules.AlertRadiusGrids);
            // The clamp keeps the instant radius within the alert radius; 0 means only sharing the
            // player's tile triggers at once.
            int instantAggroRadius = Math.Clamp(rules.InstantAggroRadiusGrids, 0, alertRadius);
            // The buffer is at least 200 ms; 1.5 seconds becomes 1500 ms.
            int alertFullBufferMs = Math.Max(200, (int)Math.Round(rules.AlertBufferSeconds * 1000.0));

            // 1. 双向巡逻怪巡逻与隐身判定
            foreach (var patrol in state.Patrols)
            {
                if (patrol.IsDefeated) continue;

                // Distance is measured before this step's movement, so a patrol that walks into
                // range is caught on the next step.
                double dist = state.PlayerPosition.EuclideanDistanceTo(patrol.Position);

                // Inside the instant radius the buffer is skipped: the patrol is maxed out, battle
                // starts and any live channel is broken.
                if (dist <= instantAggroRadius)
                {
                    patrol.IsAlerted = true;
                    patrol.AccumulatedAlertMs = alertFullBufferMs;
                    newlyTriggered = true;
                    if (triggeredId == null) triggeredId = patrol.SpawnId;
                    if (forcedBattleEncounterId == null) forcedBattleEncounterId = patrol.EncounterId;
                    
                    state.IsInBattle = true;
                    state.ActiveBattleEncounterId = forcedBattleEncounterId;

                    var channel = state.ActiveChannel;
                    if (channel != null && !channel.IsInterrupted) { InterruptChannel(state, "instant_aggro_battle"); battleInterrupted = true; }

                    alertPushes.Add(new ExtractionAlertStatePush(patrol.SpawnId, 1.0, dist, true, true, patrol.EncounterId, true));
                    continue;
                }

                if (dist <= alertRadius)
                {
                    patrol.IsAlerted = true;
                    // Each step in range adds the step length, and the total keeps growing past
                    // the buffer. With a 1500 ms buffer and 200 ms steps, step 7 reaches 1400
                    // (progress 0.93) and step 8 reaches 1600, which triggers battle.
                    patrol.AccumulatedAlertMs += resolvedStepMs;

                    double alertProgress = Math.Clamp(patrol.AccumulatedAlertMs / (double)alertFullBufferMs, 0.0, 1.0);
                    bool fullAggro = patrol.AccumulatedAlertMs >= alertFullBufferMs;

                    // Once the buffer is full, every later step in range re-asserts battle, but
                    // the interrupt only fires while a channel is still live.
                    if (fullAggro)
                    {
                        newlyTriggered = true;
                        if (triggeredId == null) triggeredId = patrol.SpawnId;
                        if (forcedBattleEncounterId == null) forcedBattleEncounterId = patrol.EncounterId;

                        state.IsInBattle = true;
                        state.ActiveBattleEncounterId = forcedBattleEncounterId;

                        var channel = state.ActiveChannel;
                        if (channel != null && !channel.IsInterrupted) { InterruptChannel(state, "alert_full_aggro_battle"); battleInterrupted = true; }
                    }

                    alertPushes.Add(new ExtractionAlertStatePush(patrol.SpawnId, alertProgress, dist, false, fullAggro, fullAggro ? patrol.EncounterId : null, true));
                }
                else
                {
                    // A reset push is sent once, on the step the patrol leaves range; later steps
                    // outside range push nothing.
                    if (patrol.IsAlerted || patrol.AccumulatedAlertMs > 0)
                    {
                        patrol.AccumulatedAlertMs = 0;
                        patrol.IsAlerted = false;
                        alertPushes.Add(new ExtractionAlertStatePush(patrol.SpawnId, 0.0, dist, false, false, null, true));
                    }

                    // 动态往返折返跑推演：当未触发战斗且允许巡逻挪动时，在末端折返并沿向量正交前进一格。
                    if (advancePatrolMovement)
                    {
                        StepPatrolRouteOneGrid(patrol);
                    }
                }
            }

            // 2. 动态重生刷新决策
            var (refreshedChests, refreshedPatrols) = TryExecuteDynamicRespawn(state, config);

            return new StealthStepEvaluationResult(
                alertPushes,
                newlyTriggered,
                triggeredId,
                forcedBattleEncounterId,
                battleInterrupted,
                refreshedChests,
                refreshedPatrols,
                false
            );
        }

        /// <summary>
        /// Returns true only when a real move broke a live channel. Reporting the same tile changes
        /// nothing and keeps the channel.
        /// </summary>
        public static bool MovePlayer(ExtractionInstanceState state, GridCoord newPosition)
        {
            ArgumentNullException.ThrowIfNull(state);
            bool isMovedActually = state.PlayerPosition != newPosition;
            state.PlayerPosition = newPosition;

            if (isMovedActually && state.ActiveChannel != null && !state.ActiveChannel.IsInterrupted)
            {
                InterruptChannel(state, "player_moved");
                return true;
            }
            return false;
        }

        public static ExtractionChannelState StartSearchChestChannel(ExtractionInstanceState state, string chestId, SoudacheRulesConfig rules, long currentTickMs)
        {
            ArgumentNullException.ThrowIfNull(state);
            ArgumentNullException.ThrowIfNull(rules);
            if (state.IsInBattle) throw new InvalidOperationException("当前处于遭遇战中，禁止开启宝箱搜索读条。");

            // Ids match case-insensitively. The chest itself is not changed here; only the channel
            // is recorded.
            var chest = state.Chests.FirstOrDefault(c => string.Equals(c.ChestId, chestId, StringComparison.OrdinalIgnoreCase));
            if (chest == null) throw new InvalidOperationException($"未找到目标秘藏宝箱 '{chestId}'。");
            if (chest.IsOpened) throw new InvalidOperationException($"秘藏宝箱 '{chestId}' 已被开启。");

            // The duration is at least 100 ms: 2.5 seconds becomes 2500 ms, and 0 becomes 100.
            int durationMs = Math.Max(100, (int)Math.Round(rules.SearchChannelSeconds * 1000.0));
            var channel = new ExtractionChannelState
            {
                Kind = ExtractionChannelKind.SearchChest,
                TargetNodeId = chest.ChestId,
                ChannelStartTickMs = currentTickMs,
                RequiredDurationMs = durationMs,
                StartPosition = state.PlayerPosition,
                IsInterrupted = false,
                InterruptReason = null
            };
            // Any earlier channel is replaced outright without being flagged as interrupted.
            state.ActiveChannel = channel;
            return channel;
        }

        public static ExtractionChannelState StartExtractPortalChannel(ExtractionInstanceState state, string portalId, SoudacheRulesConfig rules, long currentTickMs)
        {
            ArgumentNullException.ThrowIfNull(state);
            ArgumentNullException.ThrowIfNull(rules);
            if (state.IsInBattle) throw new InvalidOperationException("当前处于遭遇战中，禁止开启撤离法阵读条。");

            var portal = state.Portals.FirstOrDefault(p => string.Equals(p.PortalId, portalId, StringComparison.OrdinalIgnoreCase));
            if (portal == null || !portal.IsActive) throw new InvalidOperationException($"未找到可用撤离法阵 '{portalId}'。");

            int durationMs = Math.Max(100, (int)Math.Round(rules.ExtractChannelSeconds * 1000.0));
            var channel = new ExtractionChannelState
            {
                Kind = ExtractionChannelKind.ExtractPortal,
                TargetNodeId = portal.PortalId,
                ChannelStartTickMs = currentTickMs,
                RequiredDurationMs = durationMs,
                StartPosition = state.PlayerPosition,
                IsInterrupted = false,
                InterruptReason = null
            };
            state.ActiveChannel = channel;
            return channel;
        }

        /// <summary>
        /// The channel is flagged rather than removed, so TryCompleteChannel can still report why
        /// it ended. A second call overwrites the reason, and with no channel nothing happens.
        /// </summary>
        public static void InterruptChannel(ExtractionInstanceState state, string reason = "manual_cancel")
        {
            ArgumentNullException.ThrowIfNull(state);
            if (state.ActiveChannel != null)
            {
                state.ActiveChannel.IsInterrupted = true;
                state.ActiveChannel.InterruptReason = reason;
            }
        }

        /// <summary>
        /// Checks run in this order: kind, earlier interruption, battle, movement, elapsed time.
        /// Battle and movement failures also flag the channel, so a retry reports it as interrupted
        /// even after the battle ends or the player steps back. A failure leaves the channel in
        /// place; only success clears it.
        /// </summary>
        public static bool TryCompleteChannel(ExtractionInstanceState state, ExtractionChannelKind expectedKind, long currentTickMs, out string? failureReason)
        {
            ArgumentNullException.ThrowIfNull(state);
            var channel = state.ActiveChannel;
            if (channel == null || channel.Kind != expectedKind) { failureReason = "当前不存在匹配的读条状态。"; return false; }
            if (channel.IsInterrupted) { failureReason = $"读条已被打断（原因：{channel.InterruptReason ?? "interrupted"}）。"; return false; }
            if (state.IsInBattle) { InterruptChannel(state, "entered_battle"); failureReason = "读条期间被巡逻怪拉入战斗，读条作废。"; return false; }
            if (state.PlayerPosition != channel.StartPosition) { InterruptChannel(state, "player_moved"); failureReason = "读条期间发生走位移动，读条立即中断作废。"; return false; }

            // Elapsed time comes from the caller's ticks. A channel started at 1000 that needs
            // 3000 ms fails on a call at 3500 (2500 ms read) and succeeds on a call at 4000.
            long actualElapsedMs = currentTickMs - channel.ChannelStartTickMs;
            if (actualElapsedMs < channel.RequiredDurationMs)
            {
                failureReason = $"读条时间未满（已读 {actualElapsedMs}ms / 需 {channel.RequiredDurationMs}ms）。";
                return false;
            }

            state.ActiveChannel = null;
            failureReason = null;
            return true;
        }

        /// <summary>
        /// Adds at most one wave per call. New chests and patrols go off every occupied tile and at
        /// least minDist from the player by both Euclidean and Manhattan distance. Returns how many
        /// of each were added.
        /// </summary>
        public static (int ChestsRefreshed, int PatrolsRefreshed) TryExecuteDynamicRespawn(ExtractionInstanceState state, SoudacheConfigDocument config)
        {
            ArgumentNullException.ThrowIfNull(state);
            ArgumentNullException.ThrowIfNull(config);
            var rules = config.Rules;

            int respawnIntervalMs = Math.Max(10, rules.RespawnIntervalSeconds) * 1000;
            int minDist = Math.Max(1, rules.RespawnMinDistanceGrids);

            if (state.ElapsedMs - state.LastRespawnAtMs < respawnIntervalMs)
            {
                return (0, 0);
            }

            // Advancing the mark by one interval, rather than jumping it to ElapsedMs, keeps waves
            // on a fixed schedule: with a 60 s interval, an elapsed time of 60200 sets the mark to
            // 60000. If several intervals have passed, later calls catch up one wave at a time.
            state.LastRespawnAtMs += respawnIntervalMs;
            state.RespawnWavesTriggered++;
            int waveNo = state.RespawnWavesTriggered;

            // Mixing the wave number into the stored seed gives each wave its own repeatable
            // shuffle.
            uint rngState = state.FixedSeed ^ (uint)(waveNo * 2654435761);

            // Opened chests and defeated patrols are left out, so their tiles can be reused.
            var occupied = new HashSet<GridCoord> { state.PlayerPosition, state.SpawnPoint };
            foreach (var p in state.Portals) occupied.Add(p.Position);
            foreach (var c in state.Chests.Where(x => !x.IsOpened)) occupied.Add(c.Position);
            foreach (var p in state.Patrols.Where(x => !x.IsDefeated)) occupied.Add(p.Position);

            // The distance filter runs after the pool is built, so it can drop the pool below the
            // wanted count; the loop below makes up the shortfall.
            var newChestCandidates = BuildChestCandidatePool(config.MapAnchors.ChestCandidates, occupied, rules.RespawnChestCount + 30)
                .Where(pt => pt.EuclideanDistanceTo(state.PlayerPosition) >= minDist && pt.ManhattanDistanceTo(state.PlayerPosition) >= minDist)
                .ToList();

            int rangeCounter = 0;
            while (newChestCandidates.Count < rules.RespawnChestCount)
            {
                // Fallback tiles lie in 20..114 on each axis; in wave 1 the first try is (33, 39).
                int rx = 20 + (rangeCounter * 17 + waveNo * 13) % 95;
                int ry = 20 + (rangeCounter * 23 + waveNo * 19) % 95;
                rangeCounter++;
                var pt = new GridCoord(rx, ry);
                if (!occupied.Contains(pt) && pt.EuclideanDistanceTo(state.PlayerPosition) >= minDist && pt.ManhattanDistanceTo(state.PlayerPosition) >= minDist)
                {
                    newChestCandidates.Add(pt);
                    occupied.Add(pt);
                }
            }

            ShuffleDeterministic(newChestCandidates, ref rngState);
            int actualChests = Math.Min(rules.RespawnChestCount, newChestCandidates.Count);
            for (int i = 0; i < actualChests; i++)
            {
                var pt = newChestCandidates[i];
                occupied.Add(pt);
                // The first shuffled tile gets a coffin, the next two get jade boxes and the rest
                // get wooden boxes.
                var grade = (i == 0) ? ExtractionChestGrade.PrimordialCoffin : (i <= 2) ? ExtractionChestGrade.JadeBox : ExtractionChestGrade.WoodenBox;
                state.Chests.Add(new ExtractionChestNode
                {
                    ChestId = $"chest_w{waveNo}_{i + 1:D2}",
                    Grade = grade,
                    Position = pt,
                    IsOpened = false,
                    SpawnWaveIndex = waveNo
                });
            }

            // Pool routes must start more than 8.5 tiles from the player (more than 10 for
            // generated ones) and then also pass the minDist filter.
            var newPatrolRouteCandidates = BuildPatrolRouteCandidatePool(config.MapAnchors.PatrolRoutes, occupied, state.PlayerPosition, rules.RespawnPatrolCount + 20)
                .Where(r => r.Start.EuclideanDistanceTo(state.PlayerPosition) >= minDist && r.Start.ManhattanDistanceTo(state.PlayerPosition) >= minDist)
                .ToList();

            // The fill grid repeats after 90 points, so the search stops once it has cycled.
            int patrolFillTries = 0;
            while (newPatrolRouteCandidates.Count < rules.RespawnPatrolCount && patrolFillTries++ < 90)
            {
                // rangeCounter carries on from the chest loop, so these starts continue that
                // sequence. With the counter at 0 in wave 1, a route would run from (36, 32) to
                // (46, 32); the end is capped at x = 118.
                int rx = 25 + (rangeCounter * 19 + waveNo * 11) % 90;
                int ry = 25 + (rangeCounter * 29 + waveNo * 7) % 90;
                rangeCounter++;
                var st = new GridCoord(rx, ry);
                var en = new GridCoord(Math.Min(118, rx + 10), ry);
                if (!occupied.Contains(st) && st.EuclideanDistanceTo(state.PlayerPosition) >= minDist && st.ManhattanDistanceTo(state.PlayerPosition) >= minDist)
                {
                    newPatrolRouteCandidates.Add(new SoudachePatrolRouteAnchor { Start = st, End = en });
                    occupied.Add(st);
                }
            }

            ShuffleDeterministic(newPatrolRouteCandidates, ref rngState);
            int actualPatrols = Math.Min(rules.RespawnPatrolCount, newPatrolRouteCandidates.Count);
            for (int i = 0; i < actualPatrols; i++)
            {
                var rt = newPatrolRouteCandidates[i];
                occupied.Add(rt.Start);
                // This method never adds a boss: each wave brings one elite and otherwise normal
                // patrols.
                var rank = (i == 0) ? ExtractionPatrolRank.Elite : ExtractionPatrolRank.Normal;
                state.Patrols.Add(new ExtractionPatrolNode
                {
                    SpawnId = $"patrol_w{waveNo}_{i + 1:D2}",
                    Rank = rank,
                    EncounterId = ResolveEncounterIdForRank(rank),
                    Position = rt.Start,
                    StartAnchor = rt.Start,
                    EndAnchor = rt.End,
                    MovingTowardsEnd = true,
                    AccumulatedAlertMs = 0,
                    IsAlerted = false,
                    IsDefeated = false,
                    SpawnWaveIndex = waveNo
                });
            }

            return (actualChests, actualPatrols);
        }

        /// <summary>
        /// Any rank other than Boss or Elite maps to the normal encounter.
        /// </summary>
        public static string ResolveEncounterIdForRank(ExtractionPatrolRank rank) => rank switch
        {
            ExtractionPatrolRank.Boss => "enc_soudache_patrol_boss",
            ExtractionPatrolRank.Elite => "enc_soudache_patrol_elite",
            _ => "enc_soudache_patrol_normal"
        };

        /// <summary>
        /// 动态推进活怪面对折返跑路线：如果立在终点，则折回起点；如果立在起点，折向终点；一步一格按正交向量步进
        /// </summary>
        private static void StepPatrolRouteOneGrid(ExtractionPatrolNode patrol)
        {
            var target = patrol.MovingTowardsEnd ? patrol.EndAnchor : patrol.StartAnchor;
            // Turning before the step means a patrol at an anchor moves away on the same tick
            // instead of idling. If both anchors are the same tile, the patrol stays put.
            if (patrol.Position == target)
            {
                patrol.MovingTowardsEnd = !patrol.MovingTowardsEnd;
                target = patrol.MovingTowardsEnd ? patrol.EndAnchor : patrol.StartAnchor;
            }

            // Sign steps move one tile on each axis that differs, so a route that is not a
            // straight line advances diagonally until one axis lines up: from (26, 24) toward (36,
            // 30) the next tile is (27, 25).
            int dx = Math.Sign(target.X - patrol.Position.X);
            int dy = Math.Sign(target.Y - patrol.Position.Y);
            patrol.Position = new GridCoord(patrol.Position.X + dx, patrol.Position.Y + dy);
        }

        // --- 候选池构建与洗牌辅助函数 ---

        private static List<GridCoord> BuildPortalCandidatePool(List<GridCoord> configured, HashSet<GridCoord> occupied)
        {
            // Configured points keep their order and come first, then the fixed fallbacks follow;
            // occupied and duplicate tiles are skipped.
            var results = new List<GridCoord>();
            foreach (var pt in configured)
            {
                if (!occupied.Contains(pt) && !results.Contains(pt)) results.Add(pt);
            }
            var fallback = new[]
            {
                new GridCoord(110, 20), new GridCoord(20, 110), new GridCoord(115, 115), new GridCoord(60, 115), new GridCoord(115, 60)
            };
            foreach (var pt in fallback)
            {
                if (!occupied.Contains(pt) && !results.Contains(pt)) results.Add(pt);
            }
            return results;
        }

        private static List<GridCoord> BuildChestCandidatePool(List<GridCoord> configured, HashSet<GridCoord> occupied, int minRequired)
        {
            // Configured anchors come first, then a fixed grid pads the list to minRequired. The
            // grid gives x in 22..109 and y in 18..107: c = 0 gives (22, 18) and c = 1 gives (29,
            // 21).
            var results = new List<GridCoord>();
            foreach (var pt in configured)
            {
                if (!occupied.Contains(pt) && !results.Contains(pt)) results.Add(pt);
            }
            int c = 0;
            while (results.Count < minRequired)
            {
                int x = 22 + (c * 7) % 88;
                int y = 18 + ((c / 12) * 9 + (c % 5) * 3) % 90;
                c++;
                var pt = new GridCoord(x, y);
                if (!occupied.Contains(pt) && !results.Contains(pt)) results.Add(pt);
            }
            return results;
        }

        private static List<SoudachePatrolRouteAnchor> BuildPatrolRouteCandidatePool(List<SoudachePatrolRouteAnchor> configured, HashSet<GridCoord> occupied, GridCoord avoidOrigin, int minRequired)
        {
            // Configured routes are copied into new anchor objects, and duplicate starts are
            // dropped. Configured routes must start more than 8.5 tiles from avoidOrigin, while
            // generated routes must start more than 10 tiles away.
            var results = new List<SoudachePatrolRouteAnchor>();
            foreach (var r in configured)
            {
                if (!occupied.Contains(r.Start) && r.Start.EuclideanDistanceTo(avoidOrigin) > 8.5 && !results.Any(x => x.Start == r.Start))
                {
                    results.Add(new SoudachePatrolRouteAnchor { Start = r.Start, End = r.End });
                }
            }
            int c = 0;
            // The fallback grid repeats after 84 starts, so the search stops once it has cycled.
            while (results.Count < minRequired && c < 84)
            {
                // Generated routes run 10 tiles east from the start, capped at x = 116: c = 0
                // gives (26, 24) to (36, 24), and c = 1 gives (37, 37) to (47, 37).
                int sx = 26 + (c * 11) % 84;
                int sy = 24 + (c * 13) % 84;
                c++;
                var start = new GridCoord(sx, sy);
                var end = new GridCoord(Math.Min(116, sx + 10), sy);
                if (!occupied.Contains(start) && start.EuclideanDistanceTo(avoidOrigin) > 10.0 && !results.Any(x => x.Start == start))
                {
                    results.Add(new SoudachePatrolRouteAnchor { Start = start, End = end });
                }
            }
            return results;
        }

        /// <summary>
        /// Xorshift with shifts 13, 17 and 5. From a nonzero state it never reaches zero; if the
        /// state is zero, the call returns 1 and leaves the state unchanged.
        /// </summary>
        private static uint NextUInt(ref uint state)
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return state == 0 ? 1 : state;
        }

        /// <summary>
        /// A Fisher–Yates shuffle from the back: each position swaps with a random index at or
        /// before it. The same list and state give the same order, and the caller's state moves on
        /// for the next draw.
        /// </summary>
        private static void ShuffleDeterministic<T>(IList<T> list, ref uint rngState)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = (int)(NextUInt(ref rngState) % (uint)(i + 1));
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
